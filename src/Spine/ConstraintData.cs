/*
 * Spacing, rotate and position modes used by constraint data.
 */
namespace Spine {
	public enum SpacingMode {
		Length, Fixed, Percent
	}

	public enum RotateMode {
		Tangent, Chain, ChainScale
	}

	public enum PositionMode {
		Fixed, Percent
	}
}
