/// <summary>
/// Two panel display modes: Regular (0, the default) and Ultimate.
/// </summary>
public enum PanelMode { Regular, Ultimate }
