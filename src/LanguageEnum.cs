/// <summary>
/// Language codes (RU 1, EN 2) and clan join rules (ALL 0 through CLOSE 3).
/// </summary>
public enum Languages  {RU=1,  EN=2 }

public enum JoinType  {ALL=0,OPEN=1,INVITE=2,CLOSE=3 }
