/*
 * Writes a float to the animator parameter flagName on state enter, every update and exit, as the
 * toggles choose, using either value or a random draw.
 */
using UnityEngine;


public class SetFloatStateBehaviour : StateMachineBehaviour {
	public string flagName;
	public float value;

	public bool onEnter;
	public bool onExit;
	public bool onUpdate;
	public bool random;
	public float randomMin;
	public float randomMax = 1f;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (onEnter)
			SetFloat(animator, flagName, value);
	}

	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (onUpdate)
			SetFloat(animator, flagName, value);
	}

	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (onExit)
			SetFloat(animator, flagName, value);
	}

	void SetFloat(Animator animator, string flagName, float value) {
		// With random on, each call draws a new number from randomMin to randomMax (0 to 1 by
		// default) and ignores value, so with onUpdate every frame gets a different number.
		if (random)
			value = UnityEngine.Random.Range(randomMin, randomMax);
		animator.SetFloat(flagName, value);
	}
}
