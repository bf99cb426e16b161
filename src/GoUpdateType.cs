/// <summary>
/// Which Unity update loop drives a tween, or an update that ignores time scale.
/// </summary>
public enum GoUpdateType
{
	Update,
	LateUpdate,
	FixedUpdate,
	TimeScaleIndependentUpdate
}
