/*
 * Base challenge component with an ID, text and reward, plus virtual members for its save name,
 * payload, completion and reset.
 */
using UnityEngine;
using System.Collections.Generic;

public class Challenge : MonoBehaviour {

    public int ID;
    public string name;
    public string description;
    public Price reward;

    public virtual string fullName
    {
        get
        {
            // For example, ID 7 gives "Challenge_7".
            return "Challenge_" + ID;
        }
    }

    public virtual Dictionary<string,object> data
    {
        get
        {
            Dictionary<string, object> _data = new Dictionary<string, object>();
            _data.Add("name", name);
            _data.Add("description", description);
            _data.Add("reward", reward);
            return _data;
        }
    }

    public virtual bool isDone
    {
        get
        {
            // The base challenge never completes; subclasses override this.
            return false;
        }
    }

    public virtual void reset()
    { 
        
    }
}
