using System.Collections.Generic;
using UnityEngine;
using Utils;

/// <summary>
/// The kitchen's activity, started by GameStateKitchen. The player reaches for each item placed on
/// the plate (GenerateFood), holds it on the hand that touched it (SetFood) and eats it at the
/// EatFood animation event, or refuses it with a full stomach. Power-ups are drunk as in the bedroom.
/// </summary>
public class GameStateEatandDrink : GameStateDrinkPowerup
{
	private enum EatState
	{
		LoadingProp,
		WaitingForFood,
		Reaching,
		Eating
	}

	private readonly ActivityDataModel activityModel;
	private ResourceRequest loadRequest;
	private ActivityPropEatObject propObject;
	private EatState eatState;
	private GameObject reachedItem;
	private GameObject foodObject;
	private Transform mouth;

	public GameStateEatandDrink(ActivityDataModel model)
	{
		activityModel = model;
	}

	private Animator animator
	{
		get { return Player.Instance.animator; }
	}

	public override void Begin()
	{
		base.Begin();

		_playerState = PlayerState.WaitingForFood;
		animator.SetInteger(AnimationConstants.Parameters.Activity, AnimationConstants.Activity.EatandDrink);
		Camera.main.GetComponentInChildren<SmoothFollowCamera>().PushSettings(activityModel.CameraSettings);

		string propName = activityModel.GetPropName(ActivityManager.Instance.GetActivityLevel(activityModel.ItemId));
		if (string.IsNullOrEmpty(propName))
		{
			DebugLog.Warning("[GameStateEatandDrink] no prop for activity {0}", activityModel.ItemId);
			eatState = EatState.WaitingForFood;
		}
		else
		{
			loadRequest = Resources.LoadAsync<GameObject>(propName);
			eatState = EatState.LoadingProp;
		}
	}

	public override void Update()
	{
		base.Update();

		switch (eatState)
		{
			case EatState.LoadingProp:
				if (loadRequest.isDone)
				{
					GameObject prefab = loadRequest.asset as GameObject;
					GameObject propInstance = GameObject.Instantiate(prefab);
					propObject = propInstance.GetComponent<ActivityPropEatObject>();
					propObject.DataModel = activityModel.GetPropData(ActivityManager.Instance.GetActivityLevel(activityModel.ItemId));
					loadRequest = null;
					eatState = EatState.WaitingForFood;
				}
				break;

			case EatState.WaitingForFood:
				if (_playerState == PlayerState.WaitingForFood && IsPlaced(GenerateFood.currentfoodObj) && GenerateFood.currentfoodObj != reachedItem)
				{
					ReachFor(GenerateFood.currentfoodObj);
				}
				break;

			case EatState.Reaching:
				if (reachedItem == null)
				{
					eatState = EatState.WaitingForFood;
				}
				break;

			case EatState.Eating:
				if (foodObject == null && animator.GetCurrentAnimatorStateInfo(AnimationConstants.Layers.BaseLayer).IsTag("Idle"))
				{
					eatState = EatState.WaitingForFood;
				}
				break;
		}
	}

	public override void End()
	{
		base.End();

		animator.ResetTrigger(AnimationConstants.Triggers.Eat);
		animator.ResetTrigger(AnimationConstants.Triggers.Drink);
		animator.ResetTrigger(AnimationConstants.Triggers.UseSpoon);
		animator.ResetTrigger(AnimationConstants.Triggers.FoodFull);
		animator.SetInteger(AnimationConstants.Parameters.Activity, AnimationConstants.Activity.None);

		Camera.main.GetComponentInChildren<SmoothFollowCamera>().PopSettings();

		if (foodObject != null)
		{
			RemoveFood();
		}
		if (propObject != null)
		{
			GameObject.Destroy(propObject.gameObject);
			propObject = null;
		}

		ActivityManager.Instance.CurrentActivity = null;
	}

	/// <summary>
	/// Called by the eating prop when a hand touches an item: power-ups go to the drinking cycle,
	/// food and drinks are held on the hilt that touched them until they are eaten.
	/// </summary>
	public void SetFood(GameObject hilt, Transform mouth, GameObject item, bool useSpoon, bool isPowerup)
	{
		this.mouth = mouth;

		if (isPowerup)
		{
			SetPowerup(item);
			return;
		}

		foodObject = item;
		item.transform.parent = hilt.transform;
		item.transform.localPosition = Vector3.zero;
		if (useSpoon)
		{
			animator.SetTrigger(AnimationConstants.Triggers.UseSpoon);
		}
		eatState = EatState.Eating;
	}

	public override void OnAnimationEvent(GameObject sender, string eventName)
	{
		if (eventName.Equals("EatFood"))
		{
			EatFood();
		}
		else
		{
			base.OnAnimationEvent(sender, eventName);
		}
	}

	private static bool IsPlaced(GameObject item)
	{
		return item != null && !item.GetComponent<SimpleMove>().enabled;
	}

	private void ReachFor(GameObject item)
	{
		reachedItem = item;
		if (StatsManager.Instance.IsFullResource(StatDataModel.EnumStatsType.FOOD))
		{
			animator.SetTrigger(AnimationConstants.Triggers.FoodFull);
			eatState = EatState.WaitingForFood;
		}
		else
		{
			animator.SetTrigger(item.tag == "DrinkingProp" ? AnimationConstants.Triggers.Drink : AnimationConstants.Triggers.Eat);
			eatState = EatState.Reaching;
		}
	}

	/// <summary>
	/// The event reaches this state twice (player and dispatcher), so only the first one eats.
	/// </summary>
	private void EatFood()
	{
		if (foodObject == null)
		{
			return;
		}

		FoodItemDataModel food = FoodItemsManager.Instance.GetFoodDetailsByPrefab(foodObject.name);
		if (food != null)
		{
			food.ApplyEffects();
			InventoryManager.Instance.RemoveItemFromInventory(food, 1);
			Timers.SaveFoodTime();
		}
		else
		{
			DebugLog.Warning("[GameStateEatandDrink] no food item for {0}", foodObject.name);
		}

		GameEngine.Instance.EventManager.Raise(new GameEvents.FoodEaten
		{
			MouthTransform = mouth,
			FoodItems = new List<GameObject> { foodObject }
		});

		RemoveFood();
	}

	/// <summary>
	/// Removes the held item and what is left of it on the plate, so the next one can be placed.
	/// </summary>
	private void RemoveFood()
	{
		foodObject.transform.parent = null;
		foodObject.SetActive(false);
		GameObject.Destroy(foodObject);
		foodObject = null;

		if (GenerateFood.currentfoodObj != null)
		{
			GenerateFood.currentfoodObj.transform.parent = null;
			GameObject.Destroy(GenerateFood.currentfoodObj);
			GenerateFood.currentfoodObj = null;
		}
	}
}
