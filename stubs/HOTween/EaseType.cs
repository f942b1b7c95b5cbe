// Stand-in for the tween library's EaseType (Holoville.HOTween): only the eases the scripts use.
namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear,
		EaseInQuad,
		EaseOutQuad,
		EaseInCubic,
		EaseOutBounce
	}
}
