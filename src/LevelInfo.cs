using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Defines level data.
/// </summary>
[ExecuteInEditMode]
public class LevelInfo : MonoBehaviour
{
    /// <summary>
    /// Singleton instance of the script.
    /// </summary>
    public static LevelInfo Instance;
    /// <summary>
    /// Arena level string name.
    /// </summary>
    public string LevelName;
    /// <summary>
    /// Arena level's self ID.
    /// </summary>
    public int LevelID;
    /// <summary>
    /// Heroes root transform object.
    /// </summary>
    public Transform Root;
    /// <summary>
    /// Represents stage data.
    /// </summary>
    [System.Serializable]
    public class Stage
    {
        /// <summary>
        /// Stage unity position.
        /// </summary>
        public float Position;
        /// <summary>
        /// String name field.
        /// </summary>
        public string Name = "Stage";
    }
    /// <summary>
    /// Children stages. 
    /// </summary>
    public List<Stage> Stages;

    [Header("Hero formation")]
    /// <summary>
    /// Vertical offset per hero.
    /// </summary>
    public float Y_OffsetPerHero;
    /// <summary>
    /// Horizontal offset per hero.
    /// </summary>
    public float X_OffsetPerHero;
    /// <summary>
    /// Spawn point for each hero.
    /// </summary>
    public float HorizontalSpawnPoint;
    /// <summary>
    /// The stage's perspective.
    /// </summary>
    public float PerspectiveOffset;
    /// <summary>
    /// Horizontal offset of a team center from the stage root.
    /// </summary>
    private const int TEAM_OFFSET = 10;
    [Header("Camera settings")]
    public float CameraStartHeight = 10;

    /// <summary>
    /// On awake init singleton.
    /// </summary>
    void Awake()
    {
        Instance = this;
        LogController.Log("LevelInfo game object: " + gameObject.name, LogController.LogType.Info);
    }
    /// <summary>
    /// Gets stage position.
    /// </summary>
    /// <param name="CurrentStage">Current stage ID.</param>
    /// <returns>The stage position.</returns>
    public float GetNextStagePosition(int CurrentStage)
    {
        // CurrentStage must be a valid index in Stages.
        return Stages[CurrentStage].Position;
    }
    /// <summary>
    /// Gets stage root position.
    /// </summary>
    /// <param name="CurrentStage">The ID of current stage.</param>
    /// <returns></returns>
    public Vector3 GetStageRootPos(int CurrentStage)
    {
        // The x value is the root's x plus the stage offset, while y and z are kept from the root.
        return new Vector3(Root.position.x + GetNextStagePosition(CurrentStage), Root.position.y, Root.position.z);
    }
    /// <summary>
    /// Gets final team center position with respect to stage.
    /// </summary>
    /// <param name="sign">X axis sign.</param>
    /// <param name="curStage">Current stage ID.</param>
    /// <returns></returns>
    public Vector3 GetTeamCenter(int sign, int curStage)
    {
        Vector3 ret = GetStageRootPos(curStage);
        // Example: with root x 0, stage 30 and sign -1, the center is at x 20.
        ret.x += sign * TEAM_OFFSET;
        return ret;
    }
}
