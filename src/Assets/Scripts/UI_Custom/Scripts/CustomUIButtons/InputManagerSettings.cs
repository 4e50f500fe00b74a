/*
 * Declares three default control-name lists (desktop, Xbox and PS3 gamepads) and a data class
 * describing one input axis.
 */
using UnityEngine;

[System.Serializable]
public class InputManagerSettings
{
    /// <summary>
    /// Each list holds seven names in matching order: two axis names, two more axis names, then
    /// action, start and switch controls. The same index therefore selects the same role in every
    /// list.
    /// </summary>
    public static string[] defaultDesktopControls = new string[]{"Horizontal_LT_DESKTOP","Vertical_LT_DESKTOP",
                                                            "Horizontal_DESKTOP","Vertical_DESKTOP",
                                                            "Action_DESKTOP","Start_DESKTOP","Switch_DESKTOP"};

    /// <summary>
    /// Shares its four axis names with defaultGamepadControls; only the last three entries differ.
    /// </summary>
    public static string[] defaultXboxControls = new string[]{"joy_axis_1","joy_axis_2",
                                                            "joy_axis_6","joy_axis_7",
                                                            "Action_XBOX","Start_XBOX","Switch_XBOX"};

    public static string[] defaultGamepadControls = new string[]{"joy_axis_1","joy_axis_2",
                                                            "joy_axis_6","joy_axis_7",
                                                            "Action_PS3","Start_PS3","Switch_PS3"};

    public enum AxisType
    {
        KeyOrMouseButton = 0,
        MouseMovement = 1,
        JoystickAxis = 2
    };

    /// <summary>
    /// One axis entry. It holds a name with descriptive names, negative and positive buttons with
    /// alternates, gravity, dead and sensitivity values, snap and invert flags, its AxisType, and
    /// the axis and joystick numbers it reads.
    /// </summary>
    public class InputAxis
    {
        public string name;
        public string descriptiveName;
        public string descriptiveNegativeName;
        public string negativeButton;
        public string positiveButton;
        public string altNegativeButton;
        public string altPositiveButton;

        public float gravity;
        public float dead;
        public float sensitivity;

        public bool snap = false;
        public bool invert = false;

        public AxisType type;

        public int axis;
        public int joyNum;
    }


    public static void Debug()
    {
        
    }

    static bool AxisDefined(string axisName)
    {
        return false;
    }

    static void AddAxis(InputAxis axis)
    {

    }

    public static void SetupInputManager()
    {

    }
}
