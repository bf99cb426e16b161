using UnityEngine;

/// <summary>
/// Represents projectile behaviour.
/// </summary>
public class Projectile : MonoBehaviour
{
    /// <summary>
    /// Projectile speed.
    /// </summary>
    public float Speed;
    /// <summary>
    /// Projectile movement time.
    /// </summary>
    private float PlaybackTime;
    /// <summary>
    /// Projectile original position.
    /// </summary>
    private Vector3 origin;
    /// <summary>
    /// Projectile target position.
    /// </summary>
    private Vector3 target;

    private MeshRenderer thisMehs;
    /// <summary>
    /// Inits the projectile with initial data.
    /// </summary>
    /// <param name="pos">Origin position.</param>
    /// <param name="Target">Target position.</param>
    /// <param name="sorting">Origin sorting.</param>
    public void Initialize(Vector3 pos,Vector3 Target, Sorting sorting)
    {
        if (thisMehs == null)
        {
            thisMehs = GetComponentInChildren<MeshRenderer>();
        }
        BattleController.Instance.SetMeshSortingOrder(thisMehs, sorting);

        Vector3 VectorToTarget = Target - pos;
        // The sign makes the rotation face the target for both travel directions.
        int sign = pos.x > Target.x ? 1 : -1;
        Debug.Log(pos.x + " " + pos.y);

        float finalAngle = Vector2.Angle(Vector2.up, new Vector2(VectorToTarget.x, VectorToTarget.y)) * sign;
        transform.rotation = Quaternion.Euler(new Vector3(0, 0, finalAngle));
        PlaybackTime = 0;
        origin = pos;
        this.target = Target;
    }

    void Update()
    {
        // Speed is counted in full trips per second, e.g. 2 covers the path in 0.5 s; the value is
        // clamped so the projectile stops at the target.
        PlaybackTime += Time.deltaTime * Speed;
        PlaybackTime = Mathf.Min(PlaybackTime, 1);
        transform.position = Vector3.Lerp(origin, target, PlaybackTime);
    
    }
}
