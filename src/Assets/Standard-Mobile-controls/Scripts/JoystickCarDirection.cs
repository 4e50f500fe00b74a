/*
 * Reverse button: records the press state that NGUI sends through OnPress, which Joystick reads to
 * select reverse gear and brake. Its parent panel is shown only while joystick control is on.
 */
using UnityEngine;

public class JoystickCarDirection : MonoBehaviour
{
    public static JoystickCarDirection Singleton;
    public bool isPressed;
    UIPanel panel;
    void Awake()
    {
        Singleton = this;

        panel = transform.parent.GetComponent<UIPanel>();
    }

    void Update()
    {
        if (!GameManager.Player.joystickControl)
        {
            panel.alpha = 0;
            return;
        }

        panel.alpha = 1;
    }

    void OnPress(bool isPressed)
    {
        this.isPressed = isPressed;
    }
}
