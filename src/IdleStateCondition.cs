using UnityEngine;

/// <summary>
/// Notifies the hero when its animator enters the idle state.
/// </summary>
public class IdleStateCondition : StateMachineBehaviour
{
    /// <summary>
    /// Performs entering-idle condition.
    /// </summary>
    /// <param name="animator">Hero's animator</param>
    /// <param name="stateInfo"></param>
    /// <param name="layerIndex"></param>
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The animator must sit on the same GameObject as HeroAI.
        animator.GetComponent<HeroAI>().EnteringIdle(true); 
    }
}
