/*
 * Writes flag to the animator bool flagName on state enter, on every update and on exit, each
 * chosen by its own toggle; with all three off, it writes nothing.
 */
using UnityEngine;


public class SetBoolStateBehaviour : StateMachineBehaviour {
	public string flagName;
	public bool flag;

	public bool onEnter;
	public bool onExit;
	public bool onUpdate;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (onEnter)
			animator.SetBool(flagName, flag);
	}

	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (onUpdate)
			animator.SetBool(flagName, flag);
	}

	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (onExit)
			animator.SetBool(flagName, flag);
	}
}
