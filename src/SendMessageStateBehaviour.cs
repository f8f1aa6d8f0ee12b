using UnityEngine;

/// <summary>
/// This script allow you trigger a send message event, and choose 
/// whether to send to the animator object or its parent.
/// Also you could choose to send a message on enter, update or/and exit
/// </summary>
public class SendMessageStateBehaviour : StateMachineBehaviour {
    public bool sendToParent;
    public string methodName;

    public bool sendStateEnter;
    public bool sendStateUpdate;
    [Header("If the value is zero, this will not send a message.Use sendStateEnter instead.")]
    [Range(0, 1)]
    public float sendTime;
    public bool sendStateExit = true;


    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (sendStateEnter)
            Send(animator);
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (sendStateUpdate)
            Send(animator);
        // A sendTime of zero disables the timed message entirely, so use sendStateEnter for a
        // message at the start.
        if (sendTime > 0) {
            // normalizedTime keeps growing on looping states; near the start of each loop
            // (fractional part of 0.02 or less) the flag re-arms so the message fires once per
            // loop.
            if (stateInfo.normalizedTime % 1f <= 0.02f)
                _eventSentForTime = false;
            // Compares against the time within the current loop, so with sendTime 0.5 it fires at
            // 0.5, 1.5, 2.5...
            if (!_eventSentForTime && sendTime <= stateInfo.normalizedTime % 1f) {
                _eventSentForTime = true;
                Send(animator);
            }
        }
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (sendStateExit)
            Send(animator);
        // Re-arms the timed message for the next time the state is entered.
        _eventSentForTime = false;
    }

    private bool _eventSentForTime;
    void Send(Animator animator) {
        // With sendToParent set, the animator object must have a parent transform.
        if (sendToParent)
            animator.transform.parent.SendMessage(methodName);
        else
            animator.SendMessage(methodName);
    }
}
