/*
 * Serves inspector-tuned battle timing durations through static properties, which read them from
 * whichever instance awoke last.
 */
using UnityEngine;

public class BattleConstants : MonoBehaviour
{
    public static float UnitsStageMoveDuration { get { return THIS.unitsStageMoveDuration; } }
    public static float CameraStageMoveDuration { get { return THIS.cameraStageMoveDuration; } }
    public static float СameraDownMoveDuration { get { return THIS.cameraDownMoveDuration; } }

    [SerializeField]
    [Tooltip("Длительность перебегания юнитов между стадиями")]
    float unitsStageMoveDuration = 1.5f;
    [SerializeField]
    [Tooltip("Длительность перемещения камеры между стадиями")]
    float cameraStageMoveDuration = 0.5f;
    [SerializeField]
    [Tooltip("Длительность движения камеры вниз в начале боя")]
    float cameraDownMoveDuration = 1f;

    /// <summary>
    /// The static getters throw a null reference until some instance's Awake has run.
    /// </summary>
    private static BattleConstants THIS;

    private void Awake()
    {
        THIS = this;
    }
}
