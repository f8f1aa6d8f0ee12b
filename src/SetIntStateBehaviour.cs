/*
 * Writes value to the animator integer flagName on state enter, on every update and on exit, each
 * chosen by its own toggle; with all three off, it writes nothing.
 */
using UnityEngine;


public class SetIntStateBehaviour : StateMachineBehaviour {
	public string flagName;
	public int value;

	public bool onEnter;
	public bool onExit;
	public bool onUpdate;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (onEnter)
			animator.SetInteger(flagName, value);
	}

	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (onUpdate)
			animator.SetInteger(flagName, value);
	}

	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (onExit)
			animator.SetInteger(flagName, value);
	}
}
