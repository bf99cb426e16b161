/// <summary>
/// Lifecycle states of a tween: running, paused, complete or destroyed.
/// </summary>
public enum GoTweenState
{
	Running,
	Paused,
	Complete,
	Destroyed
}
