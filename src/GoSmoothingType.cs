/// <summary>
/// Interpolation choice: linear (Lerp) or spherical linear (Slerp).
/// </summary>
public enum GoSmoothingType
{
	Lerp,
	Slerp
}
