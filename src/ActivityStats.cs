using System;
using System.Collections.Generic;

/// <summary>
/// Object used to Clone a stat list
/// </summary>
public class ActivityStats
{
    ///<summary>
    /// The stat list to be cloned
    ///</summary>
    public List<BaseStat> stats = new List<BaseStat>();

    /// <summary>
    /// Clone an stat List
    /// </summary>
    public ActivityStats(List<BaseStat> statList)
    {
        // Each stat is copied through its virtual DeepCopy, so subclasses keep their runtime type.
        // Modifiers are not part of a copy.
        foreach (BaseStat stat in statList)
        {
            stats.Add(stat.DeepCopy());
        }
    }
}
