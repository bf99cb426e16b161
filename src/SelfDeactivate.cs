using UnityEngine;

/// <summary>
/// Represents self deactivative state.
/// </summary>
public class SelfDeactivate : StateMachineBehaviour
{
    /// <summary>
    /// If state was entered disable the object.
    /// </summary>
    /// <param name="animator"></param>
    /// <param name="stateInfo"></param>
    /// <param name="layerIndex"></param>
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // This disables the whole GameObject, which stops the animator along with it.
        animator.gameObject.SetActive(false);
    }
}
