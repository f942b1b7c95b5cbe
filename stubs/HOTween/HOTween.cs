// Stand-in for the tween library's HOTween (Holoville.HOTween): starts and kills tweens; a hidden runner
// object (Holoville.HOTween.Core.TweenRunner) advances them once a frame on the engine's loop.
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public class HOTween
	{
		internal static readonly List<Tweener> Tweens = new List<Tweener>();
		private static TweenRunner _runner;

		/// <summary>
		/// permanentInstance is ignored: the runner object always survives scene loads here, while
		/// in HOTween the argument decides whether its instance is kept.
		/// </summary>
		public static void Init(bool permanentInstance)
		{
			EnsureRunner();
		}

		public static Tweener To(object target, float duration, TweenParms parms)
		{
			EnsureRunner();
			var tweener = new Tweener(target, duration, parms);
			Tweens.Add(tweener);
			return tweener;
		}

		public static Tweener To(object target, float duration, string propName, object endValue)
		{
			return To(target, duration, new TweenParms().Prop(propName, endValue));
		}

		public static Tweener To(object target, float duration, string propName, object endValue, bool isRelative, EaseType easeType, float delay)
		{
			var parms = new TweenParms().Prop(propName, endValue, isRelative).Ease(easeType);
			parms.DelayValue = delay;
			return To(target, duration, parms);
		}

		public static void Kill(object target)
		{
			foreach (var tweener in Tweens)
			{
				if (tweener.Target == target)
				{
					tweener.Kill();
				}
			}
		}

		private static void EnsureRunner()
		{
			if (_runner != null)
			{
				return;
			}
			var go = new GameObject("HOTween");
			Object.DontDestroyOnLoad(go);
			_runner = go.AddComponent<TweenRunner>();
		}
	}
}
