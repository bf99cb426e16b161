/// <summary>
/// Curve kinds: straight segments, quadratic or cubic Bézier, or Catmull-Rom.
/// </summary>
public enum GoSplineType
{
	StraightLine,
	QuadraticBezier,
	CubicBezier,
	CatmullRom
}
