/*
 * Checks that the data models built from JSON custom data read their own keys, fall back to
 * defaults for absent ones, map enum values from their string aliases and group modifiers by stat.
 * It also checks that the tip and food managers fill from title data and catalog items. Models are
 * built straight from a JSON string or a CatalogItem. Only the last test boots a game host, on a
 * fresh save folder, before it touches the manager singletons.
 */
using System.Collections.Generic;
using PlayFab.ClientModels;
using Xunit;

public class DataModelTests
{
	[Fact]
	public void PropertiesReadTheirOwnKeyOrTheNamedOneWithDefaults()
	{
		PropEffectsDataModel effects = new PropEffectsDataModel("{\"Level\": 2, \"Stats\": [\"food:5\", \"fat:-1\"], \"LowRange\": 0.5, \"Tag\": \"perfect\"}");
		Assert.Equal(2, effects.Level);
		Assert.Equal(new List<string> { "food:5", "fat:-1" }, effects.Stats);
		Assert.Equal(0.5f, effects.LowRange);
		// HighRange is absent from the JSON, so it reads as 0; InsideRange is absent too and still
		// reads true.
		Assert.Equal(0f, effects.HighRange);
		Assert.True(effects.InsideRange);
		Assert.Equal("perfect", effects.Tag);

		TutorialDataModel tutorial = new TutorialDataModel("{\"TutorialId\": 4, \"Text\": \"$tutorial.text\", \"Steps\": [{\"TutorialId\": 2}, {\"TutorialId\": 1}]}");
		Assert.Equal("$tutorial.text", tutorial.Text);
		// PrefabType and ArrowOffset are absent: the string defaults to empty and the list to an
		// empty list rather than null.
		Assert.Equal("", tutorial.PrefabType);
		Assert.Empty(tutorial.ArrowOffset);
		// The steps are listed as 2 then 1 but come back ordered 1, 2.
		Assert.Equal(new[] { 1, 2 }, tutorial.Steps.ConvertAll(step => step.TutorialId));
	}

	[Fact]
	public void EnumsAreReadByTheirFieldAlias()
	{
		// The JSON holds the alias firstSession rather than the member name FirstSession; stamina
		// and doubleweightloss below are resolved the same way.
		Assert.Equal(TutorialDataModel.EnumTutorialType.FirstSession, new TutorialDataModel("{\"TutorialType\": \"firstSession\"}").ETutorialType);
		Assert.True(new TutorialDataModel("{\"TutorialType\": \"tutorialStep\"}").IsStep);
		Assert.Equal(StatDataModel.EnumStatsType.STAMINA, Utils.EnumUtils.ToEnum<StatDataModel.EnumStatsType>("stamina"));
		Assert.Equal(IncentivesDataModel.EnumIncentiveType.DOUBLE_WEIGHT_LOSS, Utils.EnumUtils.ToEnum<IncentivesDataModel.EnumIncentiveType>("doubleweightloss"));
	}

	[Fact]
	public void ModifiersAreGroupedByStat()
	{
		CatalogItem bed = new CatalogItem
		{
			ItemId = "prop_bed_2",
			CustomData = "{\"Level\": 2, \"Modifiers\": [{\"Stat\": \"stamina\", \"Id\": \"bed\", \"Property\": \"RestoreFormula\", \"Value\": \"2\"}, {\"Stat\": \"stamina\", \"Id\": \"bed\", \"Property\": \"Max\", \"Value\": 120}, {\"Stat\": \"food\", \"Id\": \"bed\", \"Property\": \"Max\", \"Value\": \"5 * 2\"}]}"
		};
		PropDataModel prop = new PropDataModel(bed);
		Dictionary<string, List<BaseStat.Modifier>> modifiers = prop.Modifiers;
		Assert.Equal(2u, prop.Level);
		// The two stamina modifiers land under the stamina key in their listed order, and the food
		// one goes under food.
		Assert.Equal(2, modifiers["stamina"].Count);
		Assert.Equal("RestoreFormula", modifiers["stamina"][0].property);
		// The JSON number 120 is read back as the string "120", and the formula "5 * 2" is kept
		// unevaluated.
		Assert.Equal("120", modifiers["stamina"][1].value);
		Assert.Equal("5 * 2", modifiers["food"][0].value);
		// With no Modifiers key the property is null, not an empty dictionary.
		Assert.Null(new PropDataModel(new CatalogItem { ItemId = "prop_plain", CustomData = "{}" }).Modifiers);
	}

	[Fact]
	public void ManagersFillFromTitleDataAndTheCatalog()
	{
		GameHost.Boot(GameSession.NewFolder());
		// The tip manager reports not ready until SetData has run.
		Assert.False(TipManager.Instance.Ready());
		TipManager.Instance.SetData("[{\"TipId\": 3, \"DisplayDescription\": \"$tip.three\"}]");
		Assert.True(TipManager.Instance.Ready());
		// With a single tip loaded, the random pick can only be tip 3.
		Assert.Equal(3, TipManager.Instance.GetRandomTip().TipId);
		Assert.Equal("$tip.three", TipManager.Instance.GetRandomTip().DisplayDescription);

		CatalogItem apple = new CatalogItem { ItemId = "food_apple", CustomData = "{\"FoodType\": \"healthy\", \"PlayerLevel\": 2}" };
		FoodItemsManager.Instance.AddCatalogItem(apple);
		// Adding the same item twice still leaves a single healthy food.
		FoodItemsManager.Instance.AddCatalogItem(apple);
		Assert.Single(FoodItemsManager.Instance.GetFoodsByType(FoodItemDataModel.EnumFoodType.HEALTHY));
		Assert.Equal(2u, FoodItemsManager.Instance.GetFoodDetails("food_apple").PlayerLevel);
	}
}
