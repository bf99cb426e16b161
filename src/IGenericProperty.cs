/// <summary>
/// Exposes a property name as a read-only string.
/// </summary>
public interface IGenericProperty
{
	string propertyName { get; }
}
