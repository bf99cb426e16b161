/*
 * Bit flags choosing which transform values a shake changes; Position, Scale and Eulers are 1, 2
 * and 4, so they combine, for example Position | Eulers = 5.
 */
using System;

/// Shake type will determine which values are affected by the shake effect:  whether the position, eulers, scale, or multiple values will be shook. Shake needs to be used with another TweenType since it only shakes the values affected. The TweenType should typically be GoTweenType.NoChange which would only shake the values and then set them back to the original values they started with
[Flags]
public enum GoShakeType
{
	Position = 1 << 0,
	Scale = 1 << 1,
	Eulers = 1 << 2
}
