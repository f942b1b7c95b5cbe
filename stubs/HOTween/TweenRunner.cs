// Stand-in for the tween library's hidden engine object (Holoville.HOTween.Core): advances every tween
// once a frame, by game time (Time.deltaTime) or, for TimeScaleIndependentUpdate, by real time.
using UnityEngine;

namespace Holoville.HOTween.Core
{
	public class TweenRunner : MonoBehaviour
	{
		private float _lastRealTime = -1f;

		private void Update()
		{
			var now = Time.realtimeSinceStartup;
			var realDelta = _lastRealTime < 0f ? 0f : now - _lastRealTime;
			_lastRealTime = now;

			foreach (var tweener in HOTween.Tweens.ToArray())
			{
				if (!tweener.Advance(tweener.UsesRealTime ? realDelta : Time.deltaTime))
				{
					HOTween.Tweens.Remove(tweener);
				}
			}
		}
	}
}
