// Stand-in for the tween library's UpdateType (Holoville.HOTween): game time or real time.
namespace Holoville.HOTween
{
	public enum UpdateType
	{
		Update,
		TimeScaleIndependentUpdate
	}
}
