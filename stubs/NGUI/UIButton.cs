// Stand-in for the UI toolkit's buttons: UIWidgetContainer (base of containers), UIButtonColor (tints
// its target widget while pressed), UIButton (runs its onClick list when clicked while enabled) and
// UIButtonScale (scales its target while pressed).
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIButtonColor : UIWidgetContainer
{
	public GameObject tweenTarget;
	public Color pressed = new Color(0.72f, 0.72f, 0.72f, 1f);

	protected Color mDefaultColor;
	protected bool mInitDone;

	protected UIWidget TargetWidget
	{
		get
		{
			var target = tweenTarget != null ? tweenTarget : gameObject;
			return target.GetComponent<UIWidget>();
		}
	}

	public Color defaultColor
	{
		get
		{
			Init();
			return mDefaultColor;
		}
		set
		{
			Init();
			mDefaultColor = value;
		}
	}

	void Init()
	{
		if (mInitDone)
			return;
		mInitDone = true;
		var widget = TargetWidget;
		mDefaultColor = widget != null ? widget.color : Color.white;
	}

	public void ResetDefaultColor()
	{
		var widget = TargetWidget;
		if (widget != null)
			widget.color = defaultColor;
	}

	protected virtual void OnPress(bool isPressed)
	{
		if (!enabled)
			return;
		var widget = TargetWidget;
		if (widget == null)
			return;
		Init();
		// The color is set at once, unlike the toolkit's UIButtonColor, which fades with a
		// TweenColor and also tints on hover.
		widget.color = isPressed ? pressed : mDefaultColor;
	}
}

public class UIButton : UIButtonColor
{
	public static UIButton current;

	[SerializeField] string mNormalSprite;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	public bool isEnabled
	{
		// This reads only the component's enabled flag; the toolkit's UIButton also checks its
		// collider and toggles it in the setter.
		get { return enabled; }
		set { enabled = value; }
	}

	/// <summary>The sprite shown while not pressed; setting it shows it on the target sprite.</summary>
	public string normalSprite
	{
		get { return mNormalSprite; }
		set
		{
			mNormalSprite = value;
			var sprite = TargetWidget as UISprite;
			if (sprite != null)
				sprite.spriteName = value;
		}
	}

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled)
			return;
		current = this;
		EventDelegate.Execute(onClick);
		current = null;
	}
}

public class UIButtonScale : MonoBehaviour
{
	public Transform tweenTarget;
	public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);

	Vector3 mScale;
	bool mStarted;

	void Start()
	{
		if (mStarted)
			return;
		mStarted = true;
		if (tweenTarget == null)
			tweenTarget = transform;
		mScale = tweenTarget.localScale;
	}

	void OnPress(bool isPressed)
	{
		if (!enabled)
			return;
		Start();
		// The scale changes at once and hover is never applied; the toolkit's UIButtonScale tweens
		// it.
		tweenTarget.localScale = isPressed ? Vector3.Scale(mScale, pressed) : mScale;
	}
}
