/*
 * Animator state behaviour that, when its state exits, sets the named bool parameter to the
 * configured value.
 */
using UnityEngine;

public class BoolSetter : StateMachineBehaviour
{
	public string paramater;
	public bool state;
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.SetBool(paramater, state);
	}
}
