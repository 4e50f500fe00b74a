/*
 * Button component that stores an Increase or Decrease choice in action.
 */
using UnityEngine;

public class WantedActions : MonoBehaviour {

    public Actions action;

    void OnClick(){

    }

    public enum Actions{
        Increase,
        Decrease

    }


}
