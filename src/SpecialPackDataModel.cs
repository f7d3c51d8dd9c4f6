/*
 * Represents a shop catalog entry for a durable special pack. Its pack type is read lazily from
 * the item's "Type" property, and its purchase state comes from the inventory's special pack list.
 */
using UnityEngine;
using Utils;

public class SpecialPackDataModel : DurableShopItemDataModel
{
    private EnumSpecialPackType _eSpecialPackType;

    public enum EnumSpecialPackType
    {
        NONE,
        [FieldAlias("beginner")]
        Beginner,
        [FieldAlias("intermediate")]
        Intermediate,
        [FieldAlias("expert")]
        Expert,
        [FieldAlias("removeads")]
        RemoveAds
    }

    public EnumSpecialPackType ESpecialPackType
    {
        get
        {
            // NONE means not yet parsed, so a type that parses to NONE is parsed again on each
            // read.
            if (_eSpecialPackType == EnumSpecialPackType.NONE)
            {
                _eSpecialPackType = EnumUtils.ToEnum<EnumSpecialPackType>(GetProperty<string>("Type"));
            }

            return _eSpecialPackType;
        }
    }

    public SpecialPackDataModel()
    {
    }

    public SpecialPackDataModel(PlayFab.ClientModels.CatalogItem item) : base(item)
    {
    }

    public override bool Purchased()
    {
        // Counts as purchased when ItemId is in the inventory's special pack items.
        return InventoryManager.Instance.SpecialPackItems.Contains(ItemId);
    }
}
