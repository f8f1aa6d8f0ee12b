/*
 * Keeps FireReady true while a ReadyFire or Fire state is active.
 */
using UnityEngine;


public class RailBattleReadyFireState : StateMachineBehaviour {
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		animator.SetBool("FireReady", stateInfo.IsName("ReadyFire") || stateInfo.IsName("Fire"));
	}


	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		// On exit, FireReady stays true only when the state being left is Fire.
		animator.SetBool("FireReady", !stateInfo.IsName("ReadyFire") && stateInfo.IsName("Fire"));
	}
}
