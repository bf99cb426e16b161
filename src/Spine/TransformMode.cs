/*
 * Bit flags: NoScaleOrReflection is 4 or 2, which is 6. OnlyTranslation is 7, so it sets all three
 * bits.
 */
using System;

namespace Spine {
	/// <summary>
	/// Controls how a bone inherits world transforms from parent bones.</summary>
	[Flags]
	public enum TransformMode {
		Normal = 0,
		OnlyTranslation = 7,
		NoRotationOrReflection = 1,
		NoScale = 1 << 1,
		NoScaleOrReflection = 1 << 2 | 1 << 1
	}
}
