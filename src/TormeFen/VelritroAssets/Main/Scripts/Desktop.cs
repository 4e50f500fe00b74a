/*
 * Wraps Unity's Input for keyboard play. It reads raw horizontal and vertical axes whose axis
 * names are stored in ObscuredPrefs so they can be remapped, and it offers press, release and hold
 * checks for Space, Escape and the 1 key.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class Desktop 
{
    public bool isReadyForUse
    {
        get
        {
            // True on every device type other than Handheld, including Unknown.
            return !(SystemInfo.deviceType == DeviceType.Handheld);
        }
    }

    public float Horizontal
    {
        get
        {
            return Input.GetAxisRaw(HorizontalMapData);
        }
    }

    public string HorizontalMapData
    {
        get
        {
            // Falls back to the default axis name until a remap is saved. Any stored name must
            // match an axis defined in the project's input settings.
            return ObscuredPrefs.GetString("Desktop_Map_Data_Horizontal", "DESKTOP_Horizontal");
        }

        set
        {
            ObscuredPrefs.SetString("Desktop_Map_Data_Horizontal", value);
        }
    }

    public float Vertical
    {
        get
        {
            return Input.GetAxisRaw(VerticalMapData);
        }
    }

    public string VerticalMapData
    {
        get
        {
            return ObscuredPrefs.GetString("Desktop_Map_Data_Vertical", "DESKTOP_Vertical");
        }

        set
        {
            ObscuredPrefs.SetString("Desktop_Map_Data_Vertical", value);
        }

    }

    /// <summary>
    /// The Down and Up variants are true only during the frame the key changes state; Alpha1 is
    /// true for every frame the key is held.
    /// </summary>
    public bool SpaceDown
    {
        get
        {
            return Input.GetKeyDown(KeyCode.Space);
        }
    }

    public bool SpaceUp
    {
        get
        {
            return Input.GetKeyUp(KeyCode.Space);
        }
    }

    public bool EscapeDown
    {
        get
        {
            return Input.GetKeyDown(KeyCode.Escape);
        }
    }
    public bool EscapeUp
    {
        get
        {
            return Input.GetKeyUp(KeyCode.Escape);
        }
    }

    public bool Alpha1
    {
        get
        {
            return Input.GetKey(KeyCode.Alpha1);
        }
    }

    public bool Alpha1Down
    {
        get
        {
            return Input.GetKeyDown(KeyCode.Alpha1);
        }
    }

    public bool Alpha1Up
    {
        get
        {
            return Input.GetKeyUp(KeyCode.Alpha1);
        }
    }
}
