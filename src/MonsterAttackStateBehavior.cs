/*
 * Randomizes AttackType on entering the state and resets it to 0 on leaving.
 */
using UnityEngine;


public class MonsterAttackStateBehavior : StateMachineBehaviour {
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// The integer Random.Range excludes its top, so MaxAttackType 4 gives 1 to 3.
		animator.SetInteger("AttackType", Random.Range(1, animator.GetInteger("MaxAttackType")));
	}


	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		animator.SetInteger("AttackType", 0);
	}
}
