/// <summary>
/// Log levels from None to Error, with underlying values zero to three.
/// </summary>
public enum GoLogLevel
{
	None,
	Info,
	Warn,
	Error
}
