/*
 * Runs a step-by-step mapping wizard in LateUpdate whenever a joystick is connected but no gamepad
 * name is saved, writing each detected input into InputManager.gamepad's stored mapping. The steps
 * run in a fixed order: D-pad vertical, D-pad horizontal, stick horizontal, stick vertical,
 * buttons 0 to 3, L2, R2 and Start. stepIndex advances once per detected input. The AxisUp latch
 * makes each axis step wait until no axis is active, so one push cannot fill two steps. Saving the
 * joystick name in the last step hides the panel and ends the wizard.
 */
using UnityEngine;

public class GamepadSetupUI : MonoBehaviour
{

    /// <summary>
    /// One wizard prompt. Its text goes to infoLabel, and its sprite blinks while it is the current
    /// step.
    /// </summary>
    [System.Serializable]
    public class Step
    {
        public string info;
        public UISprite feedbackSprite;

        float alpha;

        public void Update()
        {
            // The phase grows by 10 radians per second, so the sine, passed to Calculator.Map with
            // the ranges -1..1 and 0..1, repeats about every 0.63 seconds.
            alpha += Time.deltaTime * 10;
            feedbackSprite.alpha = Calculator.Map(Mathf.Sin(alpha), -1, 1, 0, 1);
        }
    }
    public UIPanel panel;
    /// <summary>
    /// Cleared when an axis step completes, and set again only once getActiveAxisName reports
    /// nothing.
    /// </summary>
    bool AxisUp = true;
    public Step[] steps;
    public int stepIndex;
    public UISprite[] feedbacks;
    public UILabel infoLabel;

    void Start()
    {
        foreach (UISprite feedback in feedbacks)
        {
            feedback.alpha = 0;
        }
    }

    void LateUpdate()
    {
        // With no joystick connected, the panel is hidden and nothing else runs.
        if (Input.GetJoystickNames().Length == 0)
        {
            if (panel.gameObject.activeSelf)
            {
                panel.gameObject.SetActive(false);
            }
            return;
        }

        // The panel is visible exactly while no gamepad name is saved. Once a name is saved, the
        // method returns before touching any step.
        if (InputManager.gamepad.name == string.Empty)
        {
            if (!panel.gameObject.activeSelf)
            {
                panel.gameObject.SetActive(true);
            }
        }
        else
        {
            if (panel.gameObject.activeSelf)
            {
                panel.gameObject.SetActive(false);
            }
        }

        if (InputManager.gamepad.name != string.Empty)
        {
            return;
        }

        // steps needs at least 11 entries for the wizard to reach the Start step, which is the one
        // that saves the name.
        if (steps.Length > stepIndex)
        {


            steps[stepIndex].Update();

            infoLabel.text = steps[stepIndex].info;

            switch (stepIndex)
            {
                case 0:

                    if (InputManager.gamepad.getActiveAxisName != string.Empty && AxisUp)
                    {
                        // Selection by input is switched off at the first detected axis and
                        // switched back on only in the Start step.
                        SelectUIByInput.ignoreSelection = true;
                        AxisUp = false;

                        steps[stepIndex].feedbackSprite.alpha = 0;
                        stepIndex++;

                        // A positive reading stores -1 for the D-pad vertical sign; otherwise the
                        // stored sign is left as it is. Unity input values are fixed within a
                        // frame, so the repeated getActiveAxisName calls here return the same
                        // name.
                        if (Input.GetAxis(InputManager.gamepad.getActiveAxisName) > 0)
                        {
                            InputManager.gamepad.DPadVAxisDirection = -1;
                        }

                        InputManager.gamepad.DPadVerticalMapData = InputManager.gamepad.getActiveAxisName;

                        Debug.Log(Input.GetAxis(InputManager.gamepad.getActiveAxisName));

                    }
                    break;
                case 1:
                    if (InputManager.gamepad.getActiveAxisName != string.Empty && AxisUp)
                    {
                        AxisUp = false;
                        steps[stepIndex].feedbackSprite.alpha = 0;
                        stepIndex++;

                        InputManager.gamepad.DPadHorizontalMapData = InputManager.gamepad.getActiveAxisName;

                        if (Input.GetAxis(InputManager.gamepad.getActiveAxisName) > 0)
                        {
                            InputManager.gamepad.DPadHAxisDirection = -1;
                            Debug.Log(Input.GetAxis(InputManager.gamepad.getActiveAxisName) + " " + InputManager.gamepad.DPadHAxisDirection);
                        }

                    }
                    break;

                case 2:
                    if (InputManager.gamepad.getActiveAxisName != string.Empty && AxisUp)
                    {
                        AxisUp = false;
                        steps[stepIndex].feedbackSprite.alpha = 0;
                        stepIndex++;

                        InputManager.gamepad.HorizontalMapData = InputManager.gamepad.getActiveAxisName;

                        // The stick steps use the opposite test to the D-pad steps: here a
                        // negative reading stores -1.
                        if (Input.GetAxis(InputManager.gamepad.getActiveAxisName) < 0)
                        {
                            InputManager.gamepad.LSHAxisDirection = -1;
                        }

                        Debug.Log(Input.GetAxis(InputManager.gamepad.getActiveAxisName));
                    }
                    break;

                case 3:
                    if (InputManager.gamepad.getActiveAxisName != string.Empty && AxisUp)
                    {
                        AxisUp = false;
                        steps[stepIndex].feedbackSprite.alpha = 0;
                        stepIndex++;

                        InputManager.gamepad.VerticalMapData = InputManager.gamepad.getActiveAxisName;

                        if (Input.GetAxis(InputManager.gamepad.getActiveAxisName) < 0)
                        {
                            InputManager.gamepad.LSVAxisDirection = -1;
                        }

                        Debug.Log(Input.GetAxis(InputManager.gamepad.getActiveAxisName));
                    }
                    break;

                case 4:
                    // Button steps do not use AxisUp and complete on the frame a button goes down.
                    if (InputManager.gamepad.getPressedButtonName != string.Empty)
                    {
                        steps[stepIndex].feedbackSprite.alpha = 0;
                        stepIndex++;
                        InputManager.gamepad.Button0MapData = InputManager.gamepad.getPressedButtonName;
                    }
                    break;

                case 5:
                    if (InputManager.gamepad.getPressedButtonName != string.Empty)
                    {
                        steps[stepIndex].feedbackSprite.alpha = 0;
                        stepIndex++;
                        InputManager.gamepad.Button1MapData = InputManager.gamepad.getPressedButtonName;
                    }
                    break;
                case 6:
                    if (InputManager.gamepad.getPressedButtonName != string.Empty)
                    {
                        steps[stepIndex].feedbackSprite.alpha = 0;
                        stepIndex++;
                        InputManager.gamepad.Button2MapData = InputManager.gamepad.getPressedButtonName;
                    }
                    break;
                case 7:
                    if (InputManager.gamepad.getPressedButtonName != string.Empty)
                    {
                        steps[stepIndex].feedbackSprite.alpha = 0;
                        stepIndex++;
                        InputManager.gamepad.Button3MapData = InputManager.gamepad.getPressedButtonName;

                        // Switches getActiveAxisName to the 0.8 threshold for Xbox 360 pads before
                        // the L2 and R2 steps. Step 9 switches it back.
                        InputManager.gamepad.SpecialCheckForXbox360L2R2Buttons = true;
                    }
                    break;

                case 8:
                    // && binds tighter than ||, so this completes on any pressed button, or on an
                    // active axis while AxisUp is set.
                    if (InputManager.gamepad.getPressedButtonName != string.Empty || 
                        InputManager.gamepad.getActiveAxisName != string.Empty && AxisUp)
                    {
                        AxisUp = false;
                        steps[stepIndex].feedbackSprite.alpha = 0;
                        stepIndex++;
                        // The button name is written first and may be empty. It is replaced by the
                        // axis name when an axis is active.
                        InputManager.gamepad.L2MapData = InputManager.gamepad.getPressedButtonName;

                        if (InputManager.gamepad.getActiveAxisName != string.Empty)
                        {
                            InputManager.gamepad.L2MapData = InputManager.gamepad.getActiveAxisName;
                        }
                    }
                    break;
                case 9:
                    if (InputManager.gamepad.getPressedButtonName != string.Empty || 
                        InputManager.gamepad.getActiveAxisName != string.Empty && AxisUp)
                    {
                        AxisUp = false;
                        steps[stepIndex].feedbackSprite.alpha = 0;
                        stepIndex++;

                        InputManager.gamepad.R2MapData = InputManager.gamepad.getPressedButtonName;

                        if (InputManager.gamepad.getActiveAxisName != string.Empty)
                        {
                            InputManager.gamepad.R2MapData = InputManager.gamepad.getActiveAxisName;
                        }

                        InputManager.gamepad.SpecialCheckForXbox360L2R2Buttons = false;

                    }
                    break;
                case 10:
                    if (InputManager.gamepad.getPressedButtonName != string.Empty)
                    {

                        steps[stepIndex].feedbackSprite.alpha = 0;
                        stepIndex++;

                        InputManager.gamepad.StartMapData = InputManager.gamepad.getPressedButtonName;
                        // Saving the first joystick's name makes every later frame return early
                        // and keeps the panel hidden.
                        InputManager.gamepad.name = Input.GetJoystickNames()[0];

                        SelectUIByInput.ignoreSelection = false;
                    }
                    break;

            }

            // Re-arms the latch only when no axis qualifies as active, for example once a stick
            // pushed fully is released.
            if (InputManager.gamepad.getActiveAxisName == string.Empty)
            {
                AxisUp = true;
            }
        }


    }



}
