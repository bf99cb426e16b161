using UnityEngine;

/// <summary>
/// Shows one of its state objects and hides the others.
/// </summary>
public class ActiveStateManager : MonoBehaviour
{
    [SerializeField] private GameObject[] states;

    public void ActiveState(int stateIndex)
    {
        for (int i = 0; i < states.Length; i++)
            states[i].SetActive(i == stateIndex);
    }
}
