// Stand-in for the UI toolkit's tweens: UITweener moves a factor 0..1 over `duration` seconds of the
// host loop (after `delay`), forward or back, and runs onFinished when it ends; TweenColor tints the
// widget of its object, TweenRotation turns its object.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public static UITweener current;

	public Style style = Style.Once;
	public float duration = 1f;
	public float delay;
	public int tweenGroup;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted;
	float mStartTime;
	float mDuration;
	float mAmountPerDelta = 1000f;
	float mFactor;

	public float amountPerDelta
	{
		get
		{
			if (mDuration != duration)
			{
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs(duration > 0f ? 1f / duration : 1000f) * Mathf.Sign(mAmountPerDelta);
			}
			return mAmountPerDelta;
		}
	}

	void Start()
	{
		Update();
	}

	void Update()
	{
		float delta = !mStarted ? 0f : ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? Time.unscaledTime : Time.time;
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = time + delay;
		}
		if (time < mStartTime)
			return;

		mFactor += amountPerDelta * delta;
		if (style == Style.Loop)
		{
			if (mFactor > 1f)
				mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}

		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor);
			// Finished when it has reached the end it was going to.
			if ((mAmountPerDelta > 0f && mFactor == 1f) || (mAmountPerDelta < 0f && mFactor == 0f))
				enabled = false;
			var previous = current;
			current = this;
			EventDelegate.Execute(onFinished);
			current = previous;
		}
		else
			Sample(mFactor);
	}

	/// <summary>
	/// The toolkit's Sample first reshapes the factor with the tween's easing method and animation
	/// curve and tells OnUpdate whether the tween has finished. This stub has no method, curve or
	/// finished flag, so every tween here moves linearly.
	/// </summary>
	public void Sample(float factor)
	{
		OnUpdate(Mathf.Clamp01(factor));
	}

	protected abstract void OnUpdate(float factor);

	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward)
			mAmountPerDelta = -mAmountPerDelta;
		enabled = true;
		Update();
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = amountPerDelta < 0f ? 1f : 0f;
		Sample(mFactor);
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	/// <summary>
	/// In the toolkit, TweenColor can also tint a light, a sprite renderer or a renderer's
	/// material. Here it reaches only a UIWidget on the same object, and it reads as white when
	/// that widget is absent.
	/// </summary>
	public Color value
	{
		get
		{
			var widget = GetComponent<UIWidget>();
			return widget != null ? widget.color : Color.white;
		}
		set
		{
			var widget = GetComponent<UIWidget>();
			if (widget != null)
				widget.color = value;
		}
	}

	protected override void OnUpdate(float factor)
	{
		value = Color.Lerp(from, to, factor);
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Quaternion value
	{
		get { return transform.localRotation; }
		set { transform.localRotation = value; }
	}

	protected override void OnUpdate(float factor)
	{
		value = Quaternion.Euler(Vector3.Lerp(from, to, factor));
	}
}
