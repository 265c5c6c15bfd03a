using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A struct to pair up a player's input with a command
/// </summary>
[System.Serializable]
public class ButtonCommand
{
    /// <summary>
    /// The callback receives the player and the button that triggered it.
    /// </summary>
    public delegate void ExecuteCallBack(Player p, ButtonInput i);
    public ButtonCommand(ExecuteCallBack method)
    {
        Execute = method;
    }

    public ExecuteCallBack Execute { get; private set; }
}

/// <summary>
/// A struct to pair up a player's input with a command
/// </summary>
[System.Serializable]
public class AxisCommand
{
    public delegate void ExecuteCallBack(Player p, Vector2 i);
    public AxisCommand(ExecuteCallBack method)
    {
        Execute = method;
    }

    public ExecuteCallBack Execute { get; private set; }
}

/// <summary>
/// Pairs a player's input with a given command.
/// </summary>
public abstract class CustomPlayerInput
{
    /// <summary>
    /// Only inputName is passed to Unity's input manager.
    /// </summary>
    [Tooltip("The name of this input for HUMAN READING purposes only. Not used for functionality")]
    public string name;
    [Tooltip("This is the name of the input in Unity's input manager. Different than the 'name' of the input")]
    public string inputName;//The name of this input in the input manager
    public abstract bool inUse { get; }
    public abstract void ReadInput();
}

/// <summary>
/// Represents an axis input in the player's input logic.
/// </summary>
[System.Serializable]
public class AxisInput : CustomPlayerInput
{
    public bool useRaw;
    public AxisCommand command;
    public float axisVal { get; private set; }
    public float rawVal { get; private set; }
    /// <summary>
    /// True for any non-zero value, so small controller drift counts as in use.
    /// </summary>
    public override bool inUse
    {
        get
        {
            if (axisVal == 0)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// You should use the default constructor for assigning this data in the Control Scheme.
    /// </summary>
    /// <param name="inputName"></param>
    /// <param name="cmdName"></param>
    /// <param name="c"></param>
    [HideInInspector]
    public AxisInput(string inputName, string cmdName, AxisCommand c)
    {
        this.inputName = inputName;
        this.command = c;
    }

    public override void ReadInput()
    {
        // axisVal follows useRaw, while rawVal is always unsmoothed, so callers can use either.
        axisVal = useRaw ? Input.GetAxisRaw(inputName) : Input.GetAxis(inputName);
        rawVal = Input.GetAxisRaw(inputName);
    }
}

/// <summary>
/// A sample control scheme IF you just needed buttons for your controls.
/// Keyboard Left/Right = A/D
/// Controller Left/Right = DPadVertical
/// 
/// Keyboard Forward/Backward = W/S
/// Controller Forward/Backward = DPadHorizontal
/// 
/// 
/// Special A = E
/// Controller = JoyX
/// 
/// Special B = Q
/// Controller = Joy1
/// 
/// Special C = Space
/// Controller = Joy2
/// 
/// Special D = R
/// Controller = Joy3
/// 
/// TARGETING
/// Target Custom = Z
/// Controller = Joy8
/// 
/// Cycle Target Custom = Space
/// Controller = Joy2
/// </summary>
[CreateAssetMenu(fileName = "Control Scheme", menuName = "Control Scheme/Button Only")]
public class ControlScheme : ScriptableObject
{
    public InputNameCommandPair[] axesInput;//Array of all the game's axes
    public InputNameCommandPair[] buttonInput;//Array of all the game's buttons

    public Transform lockOnTarget;//The default object to show when we are targeting custom
    public LayerMask objectLockOnMask;//The mask to use when checking if we are looking at a lockon target
    public int lockOnDistance = 2;//The distance to search for targets

    public LayerMask blockers, interactionMask;

    /// <summary>
    /// This function allows us to modify how the direction the player is supposed to go.
    /// Inelegant way of letting us have direction movement that is different from where the player is transforming to
    /// </summary>
    /// <param name="dir"></param>
    /// <returns></returns>
    public virtual void AdjustMovement(ref Vector3 mDir, ref Vector3 lDir, List<ButtonInput> bI, List<AxisInput> aI)
    {
        mDir = lDir = new Vector3(aI[0].axisVal, 0, aI[1].axisVal);
        mDir = RotatePointAroundPivot(mDir, Vector3.zero, Vector3.up * 45);
        lDir = RotatePointAroundPivot(lDir, Vector3.zero, Vector3.up * 45);
    }

    public virtual float GetMoveStrength(ref Vector3 mDir, List<ButtonInput> bI, List<AxisInput> aI)
    {
        // Diagonal input is not normalised, so full X and Z together give about 1.414.
        return mDir.magnitude;
    }

    public ButtonInput FindButtonInput(string buttonName, List<ButtonInput> inputs)
    {
        foreach (ButtonInput bI in inputs)
        {
            // Matches on the readable name, not inputName. The first match wins, and a missing
            // name returns null.
            if (bI.name == buttonName)
            {
                return bI;
            }
        }
        return null;
    }

    protected Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles)
    {
        return Quaternion.Euler(angles) * (point - pivot) + pivot;
    }

    protected void AttemptLockOn()
    {

    }

    public virtual void InteractingManually(List<ButtonInput> bI, LayerMask blockers, LayerMask interactions)
    {
        
    }
}
