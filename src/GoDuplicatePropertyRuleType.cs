/// How GoTween handles trying to add multiple tweens to the same object using the same property/value:
/// - None: GoTween will allow multiple GoTweens to modify the same property value
/// - RemoveRunningProperty: If a GoTween is using the same property/value it removes the property value from the running tween which means only one GoTween will is allowed to modify a property value at a time. The existing GoTween does not receive the onDestroy or onComplete callbacks. Leaving a GoTween with no properties will result in it being destroyed
/// - DontAddCurrentProperty: If the GoTween being added to the system us using a property/value already modified by an existing GoTween the property will not be added
public enum GoDuplicatePropertyRuleType
{
	/// <summary>
	/// None is 0, which is also the value of a field of this type that has not been set.
	/// </summary>
	None,
	RemoveRunningProperty,
	/// <summary>
	/// Members take the values 0 to 2 in the order they are declared, so reordering them changes
	/// any value stored as an integer.
	/// </summary>
	DontAddCurrentProperty
}
