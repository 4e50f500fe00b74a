/*
 * Stores one research topic as a ScriptableObject whose progress lives in ObscuredPrefs under
 * ResearchTopic_ plus its ID, clamped to 0..points. fillPoints moves points in accelerating steps
 * and returns the caller's leftover; isUnlocked defers to the parent node found in parentTree.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class ResearchTopic : ScriptableObject
{
    public enum TopicType { Car,Upgrade};



    #region properties

    [HideInInspector]
    public string ID = "[ID]";
    [HideInInspector]
    public TopicType topicType = TopicType.Upgrade;

    [HideInInspector]
    public string upgradeCategory = string.Empty;

    public Car.Tier tier;

    public string topicName = string.Empty;
    public string description = "[Description]";

    public int points = 0;
    public int defaultPoints = 0;
    public int parentResearchTopicNodeID = 0;

    public ResearchTopicTree parentTree;
    /// <summary>
    /// Points moved per call when the offer exceeds it; grows by one every third such call up to
    /// maxFillSteps.
    /// </summary>
    private int fillSteps = 1;
    private int maxFillSteps = 600;
    
    #endregion

    #region public methods

    /// <summary>
    /// Example with step 1, points 100, current 0: fillPoints(50) stores 1 and returns 49. An offer
    /// no larger than the step is added whole, returning only what exceeds the remaining points: 3
    /// offered with 2 remaining returns 1.
    /// </summary>
    public int fillPoints(int _points)
    {
        int _reminder = 0;
        if (_points > fillSteps)
        {
            _reminder = _points - Mathf.Min(fillSteps, remainingPoints);
            currentPoints += fillSteps;
            fillCount++;

            

            if (fillCount % 3 == 0)
            {
                fillSteps++;
                fillSteps = Mathf.Clamp(fillSteps, 1, maxFillSteps);
                
            }
            

        }
        else
        {
            _reminder = Mathf.Max(_points - remainingPoints, 0);
            currentPoints += _points;
        }

        // Raised after every call that leaves the topic researched, including calls on an already
        // finished topic.
        if (isResearched)
        {
            Events.instance.Raise(new ResearchTopicCompletedEvent(this));
        }

        return _reminder;
    }

    int fillCount = 0;

    public int getFillSteps()
    {
        return fillSteps;
    }

    public void resetFillSteps()
    {
        fillCount = 0;
        fillSteps = 1;
    }
    #endregion

    #region properties

    public int remainingPoints
    {
        get
        {
            return Mathf.Clamp(points - currentPoints, 0, points);
        }
    }

    public float currentPointsInPercent
    {
        get
        {
            return ((float)currentPoints/(float)points);
        }
    }


    public int currentPoints
    {
        get
        {
            // Missing keys read as defaultPoints, and values are clamped to points on read as well
            // as on write.
            int _currentPoints = ObscuredPrefs.GetInt("ResearchTopic_" + ID, defaultPoints);
            _currentPoints = Mathf.Clamp(_currentPoints, 0, points);
            return _currentPoints;
        }

        set
        {
            value = Mathf.Clamp(value, 0, points);
            ObscuredPrefs.SetInt("ResearchTopic_" + ID, value);
        }
    }

    public bool isResearched
    {
        get
        {
            return currentPoints >= points;
        }
    }

    public void reset()
    {
        currentPoints = 0;
    }

    public bool isUnlocked
    {
        get
        {
            // No parent node means unlocked; otherwise the parent's checkIsUnlocked decides.
            return parentResearchTopicNode == null ? true : (parentResearchTopicNode != null ? parentResearchTopicNode.checkIsUnlocked() : false);
        }

    }

    public ResearchTopicNode parentResearchTopicNode
    {
        get
        {
            // Looked up by node ID in parentTree on every read.
            return parentTree.getResearchTopicNodeByNodeID(parentResearchTopicNodeID);
        }

    }
    #endregion
}
