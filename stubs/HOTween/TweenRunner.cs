// Stand-in for the tween library's hidden engine object (Holoville.HOTween.Core): advances every tween
// once a frame, by game time (Time.deltaTime) or, for TimeScaleIndependentUpdate, by unscaled time.
using UnityEngine;

namespace Holoville.HOTween.Core
{
	public class TweenRunner : MonoBehaviour
	{
		private void Update()
		{
			foreach (var tweener in HOTween.Tweens.ToArray())
			{
				if (!tweener.Advance(tweener.UsesRealTime ? Time.unscaledDeltaTime : Time.deltaTime))
				{
					HOTween.Tweens.Remove(tweener);
				}
			}
		}
	}
}
