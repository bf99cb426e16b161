/*
 * Gradient options: global or local mode, and four directions.
 */
namespace UnityEngine.UI.Extensions
{
	public enum GradientMode
	{
		Global,
		Local
	}
}  
namespace UnityEngine.UI.Extensions
{
  public enum GradientDir
  {
    Vertical,
    Horizontal,
    DiagonalLeftToRight,
    DiagonalRightToLeft
  }
}
