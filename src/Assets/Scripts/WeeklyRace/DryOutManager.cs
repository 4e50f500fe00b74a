/*
 * Maps a value to a reward multiplier percent by asking each RewardMap in order and returning the
 * first non-zero result, or 0 when none matches.
 */
using UnityEngine;
using System;

public class DryOutManager : MonoBehaviour
{
    public RewardMap[] rewardMaps;

    public static DryOutManager Singleton { get; private set; }

    void Awake()
    {
        Singleton = this;     
    }

    public int getRewardPercent(int value)
    {
        for (int i = 0; i < rewardMaps.Length; i++)
        {
            int result = rewardMaps[i].getResult(value);
            // A map whose multiplier is 0 cannot be told apart from no match, so the search
            // continues past it.
            if (result != 0)
            {
                return result;
            }
        }
        return 0;
    }
}

[Serializable]
public class RewardMap
{
    public int cashPoolPercentFrom;
    public int cashPoolPercentTo;
    public int rewardMultiplierPercent;

    public int getResult(int value)
    {
        // The lower bound is exclusive and the upper inclusive: with from 0 and to 50, a value of
        // 50 matches but 0 does not.
        if (value > cashPoolPercentFrom && value <= cashPoolPercentTo)
        {
            return rewardMultiplierPercent;
        }
        else
        {
            return 0;
        }
    }
}
