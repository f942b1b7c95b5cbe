/*
 * How to treat a disabled target: do nothing, enable it and then play, or ignore its state.
 */
namespace AnimationOrTween
{
	public enum EnableCondition
	{
		DoNothing, 
		EnableThenPlay, 
		IgnoreDisabledState
	}
}
