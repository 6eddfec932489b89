/*
 * Four corner positions, used as IDebugTriggerService's Position.
 */
namespace SRDebugger
{
	public enum PinAlignment
	{
		TopLeft,
		TopRight,
		BottomLeft,
		BottomRight
	}
}
