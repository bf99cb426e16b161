/*
 * Exposes the most recently awakened instance and its Animator statically.
 */
using UnityEngine;

public class BattleCamera : MonoBehaviour
{
    public static BattleCamera Instance;

    public Animator animator;

    private void Awake()
    {
        Instance = this;
    }
}
