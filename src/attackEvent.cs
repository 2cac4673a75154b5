/*
 * Turns entry into an animator state into a C# event: OnStateEnter passes its arguments on to any
 * OnStateEntered subscribers.
 */
using UnityEngine;

public class attackEvent : StateMachineBehaviour {

    public delegate void StateEventHandler(Animator animator, AnimatorStateInfo stateInfo, int layerIndex);
    public event StateEventHandler OnStateEntered;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (this.OnStateEntered != null)
            this.OnStateEntered(animator, stateInfo, layerIndex);
    }
}
