// Stand-in for the tween library's Tweener (Holoville.HOTween): one running tween that moves the named
// fields or properties of its target from their current values to the end values, eased, then calls
// OnComplete. Values: float (int end values too), Vector3, Color, Quaternion (to a Quaternion, or to
// Euler angles given as a Vector3).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
	public class Tweener
	{
		private class Channel
		{
			public Func<object> Get;
			public Action<object> Set;
			public TweenParms.Property Property;
			public object Start;
			public object End;
		}

		private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal readonly object Target;
		private readonly TweenParms _parms;
		private readonly List<Channel> _channels = new List<Channel>();
		private float _duration;
		private float _elapsed;
		private bool _started;

		internal bool IsKilled { get; private set; }

		internal Tweener(object target, float duration, TweenParms parms)
		{
			Target = target;
			_duration = duration;
			_parms = parms;
			foreach (var property in parms.Properties)
			{
				_channels.Add(Bind(target, property));
			}
		}

		public void Kill()
		{
			IsKilled = true;
		}

		internal bool UsesRealTime
		{
			get { return _parms.UpdateValue == UpdateType.TimeScaleIndependentUpdate; }
		}

		/// <summary>Advances the tween; returns false once it has ended.</summary>
		internal bool Advance(float deltaTime)
		{
			if (IsKilled || (Target is UnityEngine.Object && (UnityEngine.Object)Target == null))
			{
				return false;
			}

			_elapsed += deltaTime;
			if (_elapsed < _parms.DelayValue)
			{
				return true;
			}

			if (!_started)
			{
				_started = true;
				foreach (var channel in _channels)
				{
					channel.Start = channel.Get();
					channel.End = EndValue(channel.Start, channel.Property);
				}
				if (_parms.SpeedBasedValue)
				{
					_duration = _channels.Count == 0 ? 0f : Distance(_channels[0].Start, _channels[0].End) / _duration;
				}
			}

			var time = _duration <= 0f ? 1f : Mathf.Min((_elapsed - _parms.DelayValue) / _duration, 1f);
			var eased = Ease(_parms.EaseValue, time);
			foreach (var channel in _channels)
			{
				channel.Set(Interpolate(channel.Start, channel.End, eased));
			}

			if (_parms.UpdateCallback != null)
			{
				_parms.UpdateCallback();
			}

			if (time < 1f)
			{
				return true;
			}

			IsKilled = true;
			if (_parms.CompleteCallback != null)
			{
				_parms.CompleteCallback();
			}
			return false;
		}

		private static Channel Bind(object target, TweenParms.Property property)
		{
			var type = target.GetType();
			var propertyInfo = type.GetProperty(property.Name, Members);
			if (propertyInfo != null)
			{
				return new Channel
				{
					Property = property,
					Get = () => propertyInfo.GetValue(target, null),
					Set = value => propertyInfo.SetValue(target, value, null)
				};
			}

			var fieldInfo = type.GetField(property.Name, Members);
			if (fieldInfo == null)
			{
				throw new ArgumentException("HOTween: " + type.Name + " has no property or field " + property.Name);
			}
			return new Channel
			{
				Property = property,
				Get = () => fieldInfo.GetValue(target),
				Set = value => fieldInfo.SetValue(target, value)
			};
		}

		private static object EndValue(object start, TweenParms.Property property)
		{
			var end = property.EndValue;
			if (start is float)
			{
				var value = Convert.ToSingle(end);
				return property.IsRelative ? (float)start + value : value;
			}
			if (start is Vector3)
			{
				return property.IsRelative ? (Vector3)start + (Vector3)end : (Vector3)end;
			}
			if (start is Color)
			{
				return property.IsRelative ? (Color)start + (Color)end : (Color)end;
			}
			if (start is Quaternion)
			{
				if (end is Vector3)
				{
					return property.IsRelative ? ((Quaternion)start).eulerAngles + (Vector3)end : (Vector3)end;
				}
				return property.IsRelative ? (Quaternion)start * (Quaternion)end : (Quaternion)end;
			}
			// Only float, Vector3, Color and Quaternion fields are bound in this stub; an int or
			// Vector2 member throws here, though HOTween has plug-ins for those types.
			throw new ArgumentException("HOTween: cannot tween a value of type " + start.GetType().Name);
		}

		private static object Interpolate(object start, object end, float t)
		{
			if (start is float)
			{
				return (float)start + ((float)end - (float)start) * t;
			}
			if (start is Vector3)
			{
				return (Vector3)start + ((Vector3)end - (Vector3)start) * t;
			}
			if (start is Color)
			{
				return (Color)start + ((Color)end - (Color)start) * t;
			}
			if (end is Vector3)
			{
				var from = ((Quaternion)start).eulerAngles;
				return Quaternion.Euler(from + ((Vector3)end - from) * t);
			}
			return Quaternion.Slerp((Quaternion)start, (Quaternion)end, t);
		}

		private static float Distance(object start, object end)
		{
			if (start is float)
			{
				return Mathf.Abs((float)end - (float)start);
			}
			return Vector3.Distance((Vector3)start, (Vector3)end);
		}

		private static float Ease(EaseType ease, float t)
		{
			switch (ease)
			{
				case EaseType.EaseInQuad:
					return t * t;
				case EaseType.EaseOutQuad:
					return t * (2f - t);
				case EaseType.EaseInCubic:
					return t * t * t;
				case EaseType.EaseOutBounce:
					if (t < 1f / 2.75f)
					{
						return 7.5625f * t * t;
					}
					if (t < 2f / 2.75f)
					{
						t -= 1.5f / 2.75f;
						return 7.5625f * t * t + 0.75f;
					}
					if (t < 2.5f / 2.75f)
					{
						t -= 2.25f / 2.75f;
						return 7.5625f * t * t + 0.9375f;
					}
					t -= 2.625f / 2.75f;
					return 7.5625f * t * t + 0.984375f;
				default:
					return t;
			}
		}
	}
}
