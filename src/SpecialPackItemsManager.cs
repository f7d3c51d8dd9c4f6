/*
 * Keeps special pack records, registers with the game engine on Awake, sorts the records by item
 * id in Initialize, and finds a pack by type or id.
 */
using System;
using UnityEngine;

public class SpecialPackItemsManager : DataManagerSingleton<SpecialPackItemsManager, SpecialPackDataModel>, ManagerInterface
{
    public override void Awake()
    {
        GameEngine.Instance.AddManager(this);
        base.Awake();
    }

    public void Initialize()
    {
        // The sort ignores case and culture, so ids "packB" and "PackA" end up as PackA, then
        // packB.
        itemList.Sort((SpecialPackDataModel p1, SpecialPackDataModel p2) => string.Compare(p1.ItemId, p2.ItemId, StringComparison.InvariantCultureIgnoreCase));
    }

    public void PostInitialize()
    {
    }

    public bool Ready()
    {
        return true;
    }

    /// <summary>
    /// Gets the special pack of the given type.
    /// </summary>
    /// <returns>The special pack of that type.</returns>
    /// <param name="type">Type.</param>
    public SpecialPackDataModel GetSpecialPackByType(SpecialPackDataModel.EnumSpecialPackType type)
    {
        // If several packs share a type, the first in list order is returned, which after
        // Initialize is the one with the lowest ItemId.
        SpecialPackDataModel specialPackDataModel = itemList.Find(e => e.ESpecialPackType == type);
        return specialPackDataModel;
    }

    public SpecialPackDataModel GetSpecialPackDetails(string specialPackId)
    {
        // Unlike the sort, this match is case-sensitive, so "packa" does not find "PackA".
        SpecialPackDataModel specialPackData = itemList.Find(e => e.ItemId.Equals(specialPackId));
        return specialPackData;
    }
}
