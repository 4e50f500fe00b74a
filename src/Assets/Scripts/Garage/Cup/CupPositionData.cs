/*
 * Holds an asset with a list of cups and their threshold positions, and looks up the cup for a
 * position or the cup after a given one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Cup
{
    public string name;
    public float position;
    public UIAtlas atlas;
    public string bigIconSpriteName;
    public string smallIconSpriteName;
    public bool isFoldOut;

}

[Serializable]
public class CupPositionData : ScriptableObject
{
    public AnimationCurve cupPositionCurve = AnimationCurve.Linear(0, 0, 1, 1);
    public List<Cup> cupList = new List<Cup>();



    /// <summary>
    /// Scans from the end down to index 1 and returns the first cup whose position is at least the
    /// input, with index 0 as the fallback; an empty list throws.
    /// </summary>
    public Cup GetCupData(float position)
    {
        for (int i = cupList.Count - 1; i > 0; i--)
        {
            if (position <= cupList[i].position)
            {
                return cupList[i];
            }
        }
        
        return cupList[0];
    }


    /// <summary>
    /// The last cup returns itself, and a cup not in the list gives index -1 and so the first cup.
    /// </summary>
    public Cup GetNextCup(Cup currentCup)
    {
        int currentCupIndex = cupList.IndexOf(currentCup);

        if (currentCupIndex < cupList.Count - 1)
        {
            currentCupIndex++;
        }

        return cupList[currentCupIndex];
        
    }
}
