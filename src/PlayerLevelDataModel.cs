/*
 * Presents one player level's record as typed properties over the values stored in BaseDataModel,
 * each defaulting to 0 when absent. The setters are private, so callers can only read. Modifiers
 * are parsed from a JSON array on first access and cached afterwards.
 */
using System;
using System.Collections.Generic;
using PlayFab.Json;

public class PlayerLevelDataModel : BaseDataModel
{
    /// <summary>
    /// Cache for the parsed modifiers, keyed by name. It stays null until a Modifiers array has
    /// been found and processed.
    /// </summary>
    private Dictionary<String, List<BaseStat.Modifier>> mModifiers;

    public UInt32 Level
    {
        get { return GetProperty<UInt32>(0, "Level"); }
        private set { SetProperty<UInt32>(value, "Level"); }
    }
    public Int32 XP
    {
        get { return GetProperty<Int32>(0, "XP"); }
        private set { SetProperty<Int32>(value, "XP"); }
    }
    public UInt32 CoinsReward
    {
        get { return GetProperty<UInt32>(0, "CoinsReward"); }
        private set { SetProperty<UInt32>(value, "CoinsReward"); }
    }
    public Dictionary<String, List<BaseStat.Modifier>> Modifiers
    {
        get
        {
            if (mModifiers == null)
            {
                // Read with no default, so a missing array leaves jArray null.
                JsonArray jArray = GetProperty<JsonArray>("Modifiers");

                // When no array is found, nothing is cached and the getter returns null; the
                // lookup is repeated on every later access.
                if (jArray != null)
                {
                    mModifiers = ProcessModifiers(jArray);
                }
            }

            return mModifiers;
        }
    }
}
