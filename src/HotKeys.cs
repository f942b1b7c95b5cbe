/*
 * Hotkey bar that passes on its show-palette button's clicks and press or release state as public
 * events, playing a click sound on clicks, and keeps the block name label above the outer
 * background when the bar is moved.
 */
using System;
using UnityEngine;

public class Hotkeys : MonoBehaviour
{
	public event Action ShowPaletteBtnClicked;
	public event Action<bool> ShowPaletteBtnPressed;

	public UITablePositioned Items;

	public UISprite BackOuter;
	public UISprite BackInner;

	public UIButtonAdv ShowPaletteBtn;

	public BlockNameLabel BlockNameLabel;

	private void Awake()
	{
		ShowPaletteBtn.Clicked += ShowPaletteBtnOnClick;
		// Press events come from NGUI's listener on the button object and carry true on press and
		// false on release.
		UIEventListener.Get(ShowPaletteBtn.gameObject).onPress += (go, state) => ShowPaletteBtnOnPressed(state);
	}

	private void ShowPaletteBtnOnPressed(bool state)
	{
		OnShowPaletteBtnPressed(state);
	}

	private void ShowPaletteBtnOnClick()
	{
		OnShowPaletteBtnClicked();
	}

	public bool Enabled
	{
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}

	public static int Count { get; set; }

	private void OnShowPaletteBtnClicked()
	{
		Audio.PlayButtonClick();
		if (ShowPaletteBtnClicked != null)
		{
			ShowPaletteBtnClicked();
		}
	}

	private void OnShowPaletteBtnPressed(bool state)
	{
		if (ShowPaletteBtnPressed != null)
		{
			ShowPaletteBtnPressed(state);
		}
	}

	public Vector3 Position
	{
		get { return transform.localPosition; }
		set
		{
			transform.localPosition = value;
			// Centres the label over the outer background, 10 units above its top edge, which is
			// half its height up from its centre.
			BlockNameLabel.transform.localPosition = new Vector2(BackOuter.transform.localPosition.x,
				BackOuter.transform.localPosition.y + BackOuter.height * 0.5f + 10f);
		}
	}
}
