/*
 * Wraps Unity's legacy Input API for one gamepad and keeps its control mapping in ObscuredPrefs.
 * Each control has a MapData string that names the Input Manager axis or button to read, with a
 * default name when nothing is stored. The reading properties look that string up on every access,
 * so a new mapping takes effect and is saved at once. Stick and D-pad readings are multiplied by
 * stored signs that default to 1. The two scanning properties at the end report whichever button
 * or axis the player is using, and the setup wizard builds the mapping from them.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;


public class Gamepad {

    /// <summary>
    /// This is the only state held in memory rather than in prefs, so it is false for each new
    /// Gamepad. While it is true and isXBOX360 holds, getActiveAxisName accepts any axis reading of
    /// 0.8 or more instead of requiring full deflection.
    /// </summary>
    public bool SpecialCheckForXbox360L2R2Buttons = false;

    //	// INPUT STUFF ////////////////////

    public int DPadHAxisDirection
    {
        get
        {
            // Sign applied to DPadHorizontal, and 1 when nothing has been stored. The other three
            // direction properties follow the same pattern for their own axis.
            return ObscuredPrefs.GetInt("GAMEPAD_Joystick_D_Pad_H_Axis_Direction", 1);
        }
        set
        {
            ObscuredPrefs.SetInt("GAMEPAD_Joystick_D_Pad_H_Axis_Direction", value);
        }
    }

    public int DPadVAxisDirection
    {
        get
        {
            return ObscuredPrefs.GetInt("GAMEPAD_Joystick_D_Pad_V_Axis_Direction", 1);
        }
        set
        {
            ObscuredPrefs.SetInt("GAMEPAD_Joystick_D_Pad_V_Axis_Direction", value);
        }
    }


    /// <summary>
    /// Sign applied to the stick's horizontal reading in Horizontal. For example, a raw -0.4 with a
    /// stored -1 reads as 0.4.
    /// </summary>
    public int LSHAxisDirection
    {
        get
        {
            return ObscuredPrefs.GetInt("GAMEPAD_Joystick_L_S_H_Axis_Direction", 1);
        }
        set
        {
            ObscuredPrefs.SetInt("GAMEPAD_Joystick_L_S_H_Axis_Direction", value);
        }
    }

    public int LSVAxisDirection
    {
        get
        {
            return ObscuredPrefs.GetInt("GAMEPAD_Joystick_L_S_V_Axis_Direction", 1);
        }
        set
        {
            ObscuredPrefs.SetInt("GAMEPAD_Joystick_L_S_V_Axis_Direction", value);
        }
    }


    /// <summary>
    /// True only on a device that is not handheld, with at least one joystick connected, and when
    /// the first joystick's reported name equals the saved name. Only index 0 is compared, so a
    /// configured pad at a later index does not count.
    /// </summary>
    public bool isReadyForUse
    {
        get
        {
            return (SystemInfo.deviceType != DeviceType.Handheld && Input.GetJoystickNames().Length > 0 && Input.GetJoystickNames()[0] == name);
        }
    }

    /// <summary>
    /// Decided purely from the first joystick's reported name containing both "360" and
    /// "Microsoft", independent of the saved mapping. It is false on handheld devices or with no
    /// joystick.
    /// </summary>
    public bool isXBOX360
    {
        get
        {
            return (SystemInfo.deviceType != DeviceType.Handheld && Input.GetJoystickNames().Length > 0 && (Input.GetJoystickNames()[0].Contains("360") && Input.GetJoystickNames()[0].Contains("Microsoft")));
        }
    }

    /// <summary>
    /// Saved name of the configured pad. The default empty string means no mapping has been
    /// completed, and GamepadSetupUI uses that to decide whether to run its wizard.
    /// </summary>
    public string name
    {
        get
        {
            return ObscuredPrefs.GetString("Gamepad_Name", string.Empty);
        }
        set
        {
            ObscuredPrefs.SetString("Gamepad_Name", value);
        }
    }

    public float Horizontal
    {
        get
        {
            return Input.GetAxis(HorizontalMapData) * LSHAxisDirection;
        }
    }

    public string HorizontalMapData
    {
        get
        {
            // These default names, and those in the other MapData getters, must exist as entries
            // in Unity's Input Manager, because Input.GetAxis and Input.GetButton report an error
            // for unknown names.
            return ObscuredPrefs.GetString("Gamepad_Map_Data_Horizontal", "GAMEPAD_Joystick_Axis_1");
        }
        set
        {
            ObscuredPrefs.SetString("Gamepad_Map_Data_Horizontal", value);
        }
    }

    public float DPadHorizontal
    {
        get
        {
            return Input.GetAxis(DPadHorizontalMapData) * DPadHAxisDirection;
        }
    }

    public string DPadHorizontalMapData
    {
        get
        {
            return ObscuredPrefs.GetString("Gamepad_Map_Data_DPadHorizontal", "GAMEPAD_Joystick_Axis_5");
        }
        set
        {
            ObscuredPrefs.SetString("Gamepad_Map_Data_DPadHorizontal", value);
        }
    }

    public float Vertical
    {
        get
        {
            return Input.GetAxis(VerticalMapData) * LSVAxisDirection;
        }
    }

    public string VerticalMapData
    {
        get
        {
            return ObscuredPrefs.GetString("Gamepad_Map_Data_Vertical", "GAMEPAD_Joystick_Axis_2");
        }
        set
        {
            ObscuredPrefs.SetString("Gamepad_Map_Data_Vertical", value);
        }
    }

    public float DPadVertical
    {
        get
        {
            return Input.GetAxis(DPadVerticalMapData) * DPadVAxisDirection;
        }
    }

    public string DPadVerticalMapData
    {
        get
        {
            return ObscuredPrefs.GetString("Gamepad_Map_Data_DPadVertical", "GAMEPAD_Joystick_Axis_6");
        }
        set
        {
            ObscuredPrefs.SetString("Gamepad_Map_Data_DPadVertical", value);
        }
    }


    /// <summary>
    /// True on every frame the button is held. The Down and Up variants are true only in the single
    /// frame the state changes, as Unity's GetButtonDown and GetButtonUp define.
    /// </summary>
    public bool Button0
    {
        get { return Input.GetButton(Button0MapData); }
    }

    public bool Button0Down
    {
        get { return Input.GetButtonDown(Button0MapData); }
    }

    public bool Button0Up
    {
        get { return Input.GetButtonUp(Button0MapData); }
    }

    public string Button0MapData
    {
        get
        {
            return ObscuredPrefs.GetString("Gamepad_Map_Data_Button_0", "GAMEPAD_Joystick_Button_0");
        }
        set
        {
            ObscuredPrefs.SetString("Gamepad_Map_Data_Button_0", value);
        }
    }

    public bool Button1
    {
        get { return Input.GetButton(Button1MapData); }
    }

    public bool Button1Down
    {
        get { return Input.GetButtonDown(Button1MapData); }
    }

    public bool Button1Up
    {
        get { return Input.GetButtonUp(Button1MapData); }
    }

    public string Button1MapData
    {
        get
        {
            return ObscuredPrefs.GetString("Gamepad_Map_Data_Button_1", "GAMEPAD_Joystick_Button_1");
        }
        set
        {
            ObscuredPrefs.SetString("Gamepad_Map_Data_Button_1", value);
        }
    }

    public bool Button2
    {
        get { return Input.GetButton(Button2MapData); }
    }

    public bool Button2Down
    {
        get { return Input.GetButtonDown(Button2MapData); }
    }

    public bool Button2Up
    {
        get { return Input.GetButtonUp(Button2MapData); }
    }

    public string Button2MapData
    {
        get
        {
            return ObscuredPrefs.GetString("Gamepad_Map_Data_Button_2", "GAMEPAD_Joystick_Button_2");
        }
        set
        {
            ObscuredPrefs.SetString("Gamepad_Map_Data_Button_2", value);
        }
    }

    public bool Button3
    {
        get { return Input.GetButton(Button3MapData); }
    }

    public bool Button3Down
    {
        get { return Input.GetButtonDown(Button3MapData); }
    }

    public bool Button3Up
    {
        get { return Input.GetButtonUp(Button3MapData); }
    }

    public string Button3MapData
    {
        get
        {
            return ObscuredPrefs.GetString("Gamepad_Map_Data_Button_3", "GAMEPAD_Joystick_Button_3");
        }
        set
        {
            ObscuredPrefs.SetString("Gamepad_Map_Data_Button_3", value);
        }
    }

    /// <summary>
    /// Reads the same mapped name as L2, but as an axis, because setup can store either a button
    /// name or an axis name for this control.
    /// </summary>
    public float L2AsAxis
    {
        get { return Input.GetAxis(L2MapData); }
    }

    public bool L2
    {
        get { return Input.GetButton(L2MapData); }
    }

    public bool L2Down
    {
        get { return Input.GetButtonDown(L2MapData); }
    }

    public bool L2Up
    {
        get { return Input.GetButtonUp(L2MapData); }
    }

    public string L2MapData
    {
        get
        {
            return ObscuredPrefs.GetString("Gamepad_Map_Data_Button_6", "GAMEPAD_Joystick_Button_6");
        }
        set
        {
            ObscuredPrefs.SetString("Gamepad_Map_Data_Button_6", value);
        }
    }

    public float R2AsAxis
    {
        get { return Input.GetAxis(R2MapData); }
    }

    public bool R2
    {
        get { return Input.GetButton(R2MapData); }
    }

    public bool R2Down
    {
        get { return Input.GetButtonDown(R2MapData); }
    }

    public bool R2Up
    {
        get { return Input.GetButtonUp(R2MapData); }
    }

    public string R2MapData
    {
        get
        {
            return ObscuredPrefs.GetString("Gamepad_Map_Data_Button_7", "GAMEPAD_Joystick_Button_7");
        }
        set
        {
            ObscuredPrefs.SetString("Gamepad_Map_Data_Button_7", value);
        }
    }

    public bool Start
    {
        get { return Input.GetButton(StartMapData); }
    }

    public bool StartDown
    {
        get { return Input.GetButtonDown(StartMapData); }
    }

    public bool StartUp
    {
        get { return Input.GetButtonUp(StartMapData); }
    }

    public string StartMapData
    {
        get
        {
            return ObscuredPrefs.GetString("Gamepad_Map_Data_Button_9", "GAMEPAD_Joystick_Button_9");
        }
        set
        {
            ObscuredPrefs.SetString("Gamepad_Map_Data_Button_9", value);
        }
    }

    /// <summary>
    /// Polls GAMEPAD_Joystick_Button_0 through _19 and returns the lowest-numbered one pressed down
    /// this frame, or an empty string. A button held since an earlier frame is not reported. For
    /// example, pressing buttons 3 and 7 in the same frame returns the name ending in 3.
    /// </summary>
    public string getPressedButtonName
    {
        get
        {
            for (int i = 0; i < 20; i++)
            {
                if (Input.GetButtonDown("GAMEPAD_Joystick_Button_" + i))
                {
                    return "GAMEPAD_Joystick_Button_" + i;
                }
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Scans axes 0 through 19 and returns the first one that counts as active, or an empty string.
    /// The lowest index wins when several qualify.
    /// </summary>
    public string getActiveAxisName
    {
        get
        {
            for (int i = 0; i < 20; i++)
            {

                // Xbox mode accepts only positive readings of at least 0.8, so a trigger pressed
                // most of the way registers. Otherwise the absolute reading must equal exactly
                // 1.0: a stick at -1.0 qualifies, and one at 0.95 does not.
                if (isXBOX360 && SpecialCheckForXbox360L2R2Buttons)
                {
                    if (Input.GetAxis("GAMEPAD_Joystick_Axis_" + i) >= 0.8f)
                    {
                        return "GAMEPAD_Joystick_Axis_" + i;
                    }
                }
                else
                {
                    if (Mathf.Abs(Input.GetAxis("GAMEPAD_Joystick_Axis_" + i)) == 1.0f)
                    {
                        return "GAMEPAD_Joystick_Axis_" + i;
                    }
                }

            }
            return string.Empty;
        }
    }

    public void debug()
    {
        Debug.Log(getPressedButtonName);
        Debug.Log(getActiveAxisName);
    }
}
