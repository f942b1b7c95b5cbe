/*
 * Implements a single inventory-style button that draws an item stack either as three shaded cube
 * faces (voxel blocks) or as one flat sprite. It also shows a count label and, when a
 * DurabilitySprite exists, a durability bar driven by the stack's ItemDamaged event. Awake hooks
 * NGUI click, press and drag events. Press handling feeds a coroutine that fills ProgressSprite
 * and reports progress through Pressing. Holding for LongPressTime seconds raises LongPress and
 * swallows the click that follows. A drag cancels the press and makes the next press event be
 * ignored.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using Assets.Scripts.Multiplayer;
using UnityEngine;

[AddComponentMenu("Scripts/GUI/ToolBtn")]
[SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
public class ToolBtn : MonoBehaviour
{
	/// <summary>
	/// Seconds a press must last before it counts as a long press.
	/// </summary>
	private const int LongPressTime = 2;
	private const string BlinkCoroutineName = "BlinkCoroutine";
	private const string LongPressCoroutineName = "LongPressCoroutine";

	public UISprite BackgroudSprite;
	public UILabel CountLbl;
	public UISprite DurabilitySprite;
	public UISprite FrameSprite;
	public UISprite Icon;
	public Transform IconContainer;
	public UISprite IconLeft;
	public UISprite IconRight;
	public UISprite IconTop;
	public UISprite ProgressSprite;

	/// <summary>
	/// Baseline sizes and positions captured in Awake or by Scale; progress, durability and Init3D
	/// offsets are computed from these rather than from the current values.
	/// </summary>
	private Vector3 _initialProgressSpriteScale;
	private bool _isDragged;
	private bool _isLongPressed;
	private bool _isPressed;
	private Vector3 _leftLocalPosition;
	private Vector3 _rightLocalPosition;
	private int _scaleY;
	private float _startPressedTime;
	private Vector3 _topLocalPosition;
	private float _initialDurabilitySpriteScaleX;

	public event Action<ToolBtn> Clicked;
	public event Action Dragged;
	public event Action<ToolBtn> LongPress;
	public event Action<ToolBtn, bool> Pressed;
	public event Action<ToolBtn, float> Pressing;

	/// <summary>
	/// Values of 1 or less hide the label, so 0 and 1 show nothing and 5 shows "5".
	/// </summary>
	public byte Count
	{
		set
		{
			if (value <= 1)
			{
				CountLbl.gameObject.SetActive(false);
				return;
			}
			SetCountLabelText(value.ToString());
		}
	}

	public ItemStack ItemStack { get; private set; }
	public string Name { get; private set; }

	/// <summary>
	/// Resizes every part by the ratio of the new width to the current background width. For
	/// example, 60 over 80 gives 0.75, which scales an icon container of 1 down to 0.75. The ratio
	/// is rounded to two decimals. The durability and progress baselines are captured again because
	/// their sprites change size here.
	/// </summary>
	public Vector2 Scale
	{
		get { return BackgroudSprite.GetVector2Scale(); }
		set
		{
			float frameToElementRatio = value.x / BackgroudSprite.width;
			BackgroudSprite.SetVector2Scale(frameToElementRatio);

			float iconContainerNewSize = IconContainer.transform.localScale.x*frameToElementRatio;
			iconContainerNewSize = (float)Math.Round(iconContainerNewSize, 2);
			IconContainer.transform.localScale = new Vector3(iconContainerNewSize, iconContainerNewSize, iconContainerNewSize);

			CountLbl.transform.localScale *= frameToElementRatio;
			if (DurabilitySprite)
			{
				DurabilitySprite.SetVector2Scale(frameToElementRatio);
				DurabilitySprite.cachedTransform.localPosition = new Vector2(-DurabilitySprite.width*0.5f,
					-BackgroudSprite.height*0.48f);
				_initialDurabilitySpriteScaleX = DurabilitySprite.width;
			}

			if (FrameSprite)
			{
				FrameSprite.SetVector2Scale(frameToElementRatio);
			}

			if (ProgressSprite != null)
			{
				ProgressSprite.SetVector2Scale(frameToElementRatio);
				ProgressSprite.cachedTransform.localPosition = new Vector2(0f, -ProgressSprite.height*0.5f);
				_initialProgressSpriteScale = ProgressSprite.GetVector2Scale();
			}

			if (GetComponent<Collider>())
			{
				((BoxCollider)GetComponent<Collider>()).size = value;
			}

			// Replaces the UIButtonScale component so that a new one targets IconContainer after
			// the resize.
			Destroy(gameObject.GetComponent<UIButtonScale>());
			gameObject.AddComponent<UIButtonScale>().tweenTarget = IconContainer;
		}
	}

	public bool Selected
	{
		get { return FrameSprite.gameObject.activeSelf; }
		set { FrameSprite.gameObject.SetActive(value); }
	}

	public void Blink()
	{
		// Restarting the blink and resetting to white keeps an interrupted blink from leaving the
		// background transparent.
		StopCoroutine(BlinkCoroutineName);
		BackgroudSprite.color = Color.white;
		StartCoroutine(BlinkCoroutineName);
	}

	/// <summary>
	/// Toggles the background alpha between 0 and 1 twice, spending 0.1 seconds in each state.
	/// </summary>
	private IEnumerator BlinkCoroutine()
	{
		BackgroudSprite.color = new Color(1f, 1f, 1f, 0f);
		yield return new WaitForSeconds(0.1f);
		BackgroudSprite.color = Color.white;
		yield return new WaitForSeconds(0.1f);
		BackgroudSprite.color = new Color(1f, 1f, 1f, 0f);
		yield return new WaitForSeconds(0.1f);
		BackgroudSprite.color = Color.white;
		yield return new WaitForSeconds(0.1f);
	}

	private void Awake()
	{
		// Face sprites not set in the inspector are looked up by child name under IconContainer.
		if (Icon == null)
		{
			Icon = IconContainer.FindChild("Icon").GetComponent<UISprite>();
		}

		if (IconLeft == null)
		{
			IconLeft = IconContainer.FindChild("IconLeft").GetComponent<UISprite>();
		}

		if (IconRight == null)
		{
			IconRight = IconContainer.FindChild("IconRight").GetComponent<UISprite>();
		}

		if (IconTop == null)
		{
			IconTop = IconContainer.FindChild("IconTop").GetComponent<UISprite>();
		}

		UIEventListener.Get(gameObject).onClick += go => { OnClicked(); };
		UIEventListener.Get(gameObject).onPress += (o, b) => { OnPressed(b); };
		UIEventListener.Get(gameObject).onDrag += (o, distance) => { OnDragged(distance); };

		// Records the side-face height and the face positions so each Init3D offsets from these
		// originals instead of piling up earlier shifts.
		_scaleY = IconLeft.height;
		_leftLocalPosition = IconLeft.transform.localPosition;
		_rightLocalPosition = IconRight.transform.localPosition;
		_topLocalPosition = IconTop.transform.localPosition;

		if (ProgressSprite != null)
		{
			_initialProgressSpriteScale = ProgressSprite.GetVector2Scale();
		}

		if (DurabilitySprite != null)
		{
			_initialDurabilitySpriteScaleX = DurabilitySprite.width;
		}
	}

	public void Clear()
	{
		if (DurabilitySprite != null)
		{
			DisableDurabilityProgress();
		}
		if (ProgressSprite != null)
		{
			ProgressSprite.gameObject.SetActive(false);
		}
		Count = 0;
		// Unsubscribing stops a cleared button from reacting to damage on the stack it showed
		// before.
		if (ItemStack != null) ItemStack.ItemDamaged -= RefreshDurability;
		ItemStack = null;
		Icon.enabled = false;
		IconLeft.enabled = false;
		IconTop.enabled = false;
		IconRight.enabled = false;
	}

	private void DisableDurabilityProgress()
	{
		DurabilitySprite.SetVector2Scale(0, DurabilitySprite.height);
		DurabilitySprite.color = Color.green;
		DurabilitySprite.gameObject.SetActive(false);
	}

	public void Init(ItemStack itemStack, UIAtlas atlas, byte count = 0, float alpha = 1f)
	{
		// Unsubscribes from the previous stack first. The later -= before += keeps a
		// re-initialised stack from being subscribed twice.
		if (ItemStack != null) ItemStack.ItemDamaged -= RefreshDurability;
		// Counts above 99 are shown as 99; for example, 150 becomes 99.
		count = count <= 99 ? count : (byte)99;
		switch (itemStack.Item.BlockType)
		{
			case BlockType.Voxel:
				Init3D(itemStack, atlas, count, alpha);
				break;
			default:
				InitPlane(itemStack, atlas, count, alpha);
				break;
		}

		if (DurabilitySprite != null)
		{
			itemStack.ItemDamaged -= RefreshDurability;
			itemStack.ItemDamaged += RefreshDurability;
			RefreshDurability();
		}
	}

	private void Init3D(ItemStack itemStack, UIAtlas atlas, byte count, float alpha)
	{
		ItemStack = itemStack;
		Name = itemStack.ItemName;
		Count = count;
		Icon.enabled = false;

		IconLeft.enabled = true;
		IconLeft.atlas = atlas;
		IconLeft.spriteName = itemStack.ItemName;
		IconLeft.color = new Color(0.78f, 0.78f, 0.78f, alpha);

		IconRight.enabled = true;
		IconRight.atlas = atlas;
		IconRight.spriteName = itemStack.ItemName + "Left";
		IconRight.color = new Color(0.63f, 0.63f, 0.63f, alpha);

		IconTop.enabled = true;
		IconTop.atlas = atlas;
		IconTop.spriteName = itemStack.ItemName + "Top";
		IconTop.color = new Color(1f, 1f, 1f, alpha);

		// Lowers the side faces by half the missing height and moves the top face by the whole
		// missing height. The side faces are then shortened to the block's scale. With _scaleY 40
		// and a scale of 0.5, the sides move 10, the top moves 20 and the side heights become 20.
		float iconLocalScale = BlockSet.Instance[itemStack.ItemId].IconLocalYScale;

		IconLeft.transform.localPosition = _leftLocalPosition -
		                                   IconLeft.transform.up*
		                                   new Vector3(0, (1f - iconLocalScale)*_scaleY/2f, 0).magnitude;
		IconRight.transform.localPosition = _rightLocalPosition -
		                                    IconRight.transform.up*
		                                    new Vector3(0, (1f - iconLocalScale)*_scaleY/2f, 0).magnitude;
		IconTop.transform.localPosition = _topLocalPosition +
		                                  IconTop.transform.forward*
		                                  new Vector3(0, (1f - iconLocalScale)*_scaleY, 0).magnitude;

		IconLeft.height = (int)(_scaleY*iconLocalScale);
		IconRight.height = (int)(_scaleY*iconLocalScale);
	}

	private void InitPlane(ItemStack itemStack, UIAtlas atlas, byte count, float alpha)
	{
		ItemStack = itemStack;
		Name = ItemStack.ItemName;
		Count = count;
		Icon.enabled = true;
		Icon.atlas = atlas;
		Icon.spriteName = itemStack.ItemName;
		Icon.alpha = alpha;

		IconLeft.enabled = false;
		IconRight.enabled = false;
		IconTop.enabled = false;
	}

	private IEnumerator LongPressCoroutine()
	{
		while (_isPressed)
		{
			// A start time of 0 marks a press already finished by StopPress or a long press, so
			// the loop waits instead of reporting progress.
			if (Mathf.Approximately(_startPressedTime, 0))
			{
				yield return new WaitForSeconds(0.1f);
			}
			// Uses the same time*timeScale product as the start time in OnPressed, so the two
			// values are comparable.
			float elapsedTime = Time.time*Time.timeScale - _startPressedTime;
			if (elapsedTime > LongPressTime)
			{
				_startPressedTime = 0;
				OnPressing(1f);
				// The release call clears _isPressed so the loop ends, and OnLongPressEnd then
				// raises LongPress.
				OnPressed(false);
				OnLongPressEnd();
			}
			else
			{
				OnPressing(elapsedTime/LongPressTime);
				// Lerp clamps its factor to 1, so the height is the baseline times
				// elapsed/LongPressTime; 1 of 2 seconds gives half the height.
				float newHeight = Mathf.Lerp(_initialProgressSpriteScale.y,
					_initialProgressSpriteScale.y*elapsedTime/LongPressTime, 100);
				ProgressSprite.SetVector2Scale(_initialProgressSpriteScale.x, newHeight);
				yield return new WaitForSeconds(0.1f);
			}
		}
	}

	private void OnClicked()
	{
		// Swallows the click that arrives with the release that ended a long press.
		if (_isLongPressed)
		{
			_isLongPressed = false;
		}
		else
		{
			if (Clicked != null)
			{
				Clicked(this);
			}
		}
	}

	private void OnDragged(Vector2 delta)
	{
		if (ItemStack == null)
		{
			return;
		}

		float distance = Vector2.Distance(Vector2.zero, delta);
		// Movement of more than 3 units counts as a drag. A drag cancels the press and flags the
		// next press event to be skipped.
		if (distance > 3)
		{
			_isDragged = true;
			_isPressed = false;
			StopPress();
			if (Dragged != null)
			{
				Dragged();
			}
		}
	}

	private void OnLongPressEnd()
	{
		_isLongPressed = true;
		if (ItemStack == null)
		{
			return;
		}
		if (LongPress != null)
		{
			LongPress(this);
		}
	}

	private void OnPressed(bool state)
	{
		if (Pressed == null && LongPress == null)
		{
			// Если это обычный таббар, просто уходим
			return;
		}
		if (_isDragged)
		{
			_isDragged = false;
			return;
		}

		// Repeated reports of the same state are ignored so the long-press coroutine is not
		// started twice.
		if (state == _isPressed)
		{
			return;
		}

		_isPressed = state;

		// Long-press tracking runs only for a filled button in survival mode, but Pressed is
		// raised in every mode.
		if (ItemStack != null && Globals.IsSurvival)
		{
			if (_isPressed)
			{
				_startPressedTime = Time.time*Time.timeScale;
				ProgressSprite.SetVector2Scale(ProgressSprite.width, 0);
				ProgressSprite.gameObject.SetActive(true);
				StartCoroutine(LongPressCoroutineName);
			}
			else
			{
				StopPress();
			}
		}

		if (Pressed == null)
		{
			return;
		}

		Pressed(this, state);
	}

	private void OnPressing(float progress)
	{
		if (ItemStack == null)
		{
			return;
		}
		if (Pressing != null)
		{
			Pressing(this, progress);
		}
	}

	private void RefreshDurability()
	{
		if (ItemStack == null)
		{
			return;
		}

		// Sizes the bar to the share of durability left and colours it red below 0.2, yellow below
		// 0.5 and green otherwise. For example, 30 of 100 on a 50-wide bar gives width 15 and a
		// yellow colour.
		if (ItemStack.IsItemDamaged)
		{
			DurabilitySprite.gameObject.SetActive(true);
			DurabilitySprite.SetVector2Scale(_initialDurabilitySpriteScaleX*ItemStack.ItemDurability/
				ItemStack.MaxDurability, DurabilitySprite.height);

			float damageGreenThreshold = (1f*ItemStack.ItemDurability)/ItemStack.MaxDurability;
			DurabilitySprite.color = damageGreenThreshold < 0.2 ? Color.red : damageGreenThreshold < 0.5 ? Color.yellow : Color.green;
		}
		else
		{
			DisableDurabilityProgress();
		}
	}

	public void SetCountLabelText(string text)
	{
		CountLbl.text = text;
		if (!CountLbl.gameObject.activeSelf)
		{
			CountLbl.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Clears the start time so a running loop treats the press as finished.
	/// </summary>
	private void StopPress()
	{
		_startPressedTime = 0;
		if (ProgressSprite != null)
		{
			ProgressSprite.gameObject.SetActive(false);
			StopCoroutine(LongPressCoroutineName);
		}
	}
}
