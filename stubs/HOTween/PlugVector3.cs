// Stand-in for the tween library's PlugVector3 (Holoville.HOTween.Plugins.Core): a Vector3 end value
// handed to TweenParms.NewProp.
using UnityEngine;

namespace Holoville.HOTween.Plugins.Core
{
	public class PlugVector3
	{
		public readonly Vector3 EndValue;

		public PlugVector3(Vector3 endValue)
		{
			EndValue = endValue;
		}
	}
}
