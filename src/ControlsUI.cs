/*
 * Shows the control group for the state the player enters, listening to StateChange only while
 * enabled, and forwards UI input to the player's state and the camera. Each group that is present
 * is disabled first, so at most the group for the new state stays active; states other than
 * Building, Edit and Screenshot leave none shown. The orbit and pan methods pass each button's
 * bool straight to CameraController.
 */
using UnityEngine;

public class ControlsUI : MonoBehaviour
{
    public Toggle_Elements buildingGroup;
    public Toggle_Elements editGroup;
    public Toggle_Elements screenshotGroup;

    private void OnEnable()
    {
        EventHandler.StateChange += ActivateStateUI;
    }
    private void OnDisable()
    {
        EventHandler.StateChange -= ActivateStateUI;
    }
    public void ActivateStateUI(States from, States to)
    {
        if (buildingGroup) buildingGroup.Disable();
        if (screenshotGroup) screenshotGroup.Disable();
        if (editGroup) editGroup.Disable();

        switch (to)
        {
            case States.Building:
                buildingGroup.Activate();
                break;
            case States.Edit:
                editGroup.Activate();
                break;
            case States.Screenshot:
                if(screenshotGroup)
                    screenshotGroup.Activate();
                break;
        }
    }
    /// <summary>
    /// The int is cast directly to States, so UI events must pass the enum's underlying value.
    /// </summary>
    public void ChangeStateThroughUI(int state)
    {
        PlayerInfo.player.ChangeState((States)state);
    }
    public void OrbitUpInput(bool b) { CameraController.Instance.SetUpOrbit(b); }
    public void OrbitDownInput(bool b) { CameraController.Instance.SetDownOrbit(b); }
    public void OrbitLeftInput(bool b) { CameraController.Instance.SetLeftOrbit(b); }
    public void OrbitRightInput(bool b) { CameraController.Instance.SetRightOrbit(b); }

    public void PanUpInput(bool b) { CameraController.Instance.SetUpPan(b); }
    public void PanDownInput(bool b) { CameraController.Instance.SetDownPan(b); }
    public void PanLeftInput(bool b) { CameraController.Instance.SetLeftPan(b); }
    public void PanRightInput(bool b) { CameraController.Instance.SetRightPan(b); }
}
