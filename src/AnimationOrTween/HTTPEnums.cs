/*
 * Defines enable, disable and play-direction choices; reverse-related values sit at -1.
 */
namespace AnimationOrTween
{
	public enum EnableCondition
	{
		DoNothing,
		EnableThenPlay
	}
	public enum DisableCondition
	{
		DisableAfterReverse = -1,
		DoNotDisable,
		DisableAfterForward
	}
	public enum Direction
	{
		Reverse = -1,
		Toggle,
		Forward
	}
}
