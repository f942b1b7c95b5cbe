// Stand-in for the tween library's TweenParms (Holoville.HOTween): the chained settings of a tween.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

namespace Holoville.HOTween
{
	public class TweenParms
	{
		internal class Property
		{
			public string Name;
			public object EndValue;
			public bool IsRelative;
		}

		internal readonly List<Property> Properties = new List<Property>();
		/// <summary>
		/// The default ease is EaseOutQuad in this stub, while HOTween's default ease
		/// (HOTween.defEaseType) is EaseOutExpo.
		/// </summary>
		internal EaseType EaseValue = EaseType.EaseOutQuad;
		internal UpdateType UpdateValue = Holoville.HOTween.UpdateType.Update;
		internal float DelayValue;
		internal bool SpeedBasedValue;
		internal Action CompleteCallback;
		internal Action UpdateCallback;

		public TweenParms Prop(string name, object endValue, bool isRelative = false)
		{
			Properties.Add(new Property { Name = name, EndValue = endValue, IsRelative = isRelative });
			return this;
		}

		public TweenParms NewProp(string name, PlugVector3 plugin)
		{
			Properties.Clear();
			return Prop(name, plugin.EndValue);
		}

		public TweenParms Ease(EaseType easeType)
		{
			EaseValue = easeType;
			return this;
		}

		public TweenParms SpeedBased()
		{
			SpeedBasedValue = true;
			return this;
		}

		public TweenParms UpdateType(UpdateType updateType)
		{
			UpdateValue = updateType;
			return this;
		}

		public TweenParms OnComplete(Action callback)
		{
			CompleteCallback = callback;
			return this;
		}

		public TweenParms OnComplete(GameObject target, string methodName)
		{
			CompleteCallback = () => target.SendMessage(methodName);
			return this;
		}

		public TweenParms OnUpdate(Action callback)
		{
			UpdateCallback = callback;
			return this;
		}
	}
}
