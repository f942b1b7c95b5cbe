/*
 * Shows the four armor slots as child ToolBtn buttons and forwards their clicks through one
 * IconClicked event. Awake maps each ArmorType to a button found by a fixed child path, so
 * SetArmor and ClearIcon only work after Awake has run. Filling a slot hides the button's
 * "BackgroundIcon" placeholder child, and clearing it shows the placeholder again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Assets.Scripts.Multiplayer;
using UnityEngine;

public class ArmorIcons : MonoBehaviour
{
	private readonly Dictionary<ItemArmor.ArmorType, ToolBtn> _icons = new Dictionary<ItemArmor.ArmorType, ToolBtn>();
	public UISprite Frame;
	public UISprite FrameCorner;
	public Transform Icons;
	/// <summary>
	/// Holds the widget bounds measured on the first read of Size; later layout changes are not
	/// measured again.
	/// </summary>
	private Vector2? _size;

	public event Action<ToolBtn> IconClicked;

	/// <summary>
	/// Reading drops z from localPosition, and writing a Vector2 sets z to 0.
	/// </summary>
	public Vector2 Position
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	/// <summary>
	/// Makes the frame's total height equal to the given value by taking off both corner heights
	/// (300 with 10-pixel corners gives a 280 frame). It then lifts Icons by half the height of its
	/// own bounds.
	/// </summary>
	public int ScaleY
	{
		set
		{
			float newHeight = value - FrameCorner.height*2;
			Frame.SetVector2Scale(Frame.width, newHeight);

			float scale = NGUIMath.CalculateRelativeWidgetBounds(Icons).size.y;
			Icons.localPosition = new Vector2(Icons.localPosition.x, scale*0.5f);
		}
	}

	public Vector2 Size
	{
		get { return (_size ?? (_size = NGUIMath.CalculateRelativeWidgetBounds(transform).size)).Value; }
	}

	protected virtual void OnIconClicked(ToolBtn toolBtn)
	{
		if (IconClicked != null)
		{
			IconClicked(toolBtn);
		}
	}

	private void Awake()
	{
		// Add throws on a duplicate key, so each of the four types is mapped exactly once.
		_icons.Add(ItemArmor.ArmorType.Helmet, transform.FindChild("Icons/0.HelmetBtn").GetComponent<ToolBtn>());
		_icons.Add(ItemArmor.ArmorType.ChestPlate, transform.FindChild("Icons/1.ChestPlateBtn").GetComponent<ToolBtn>());
		_icons.Add(ItemArmor.ArmorType.Leggins, transform.FindChild("Icons/2.LeggingsBtn").GetComponent<ToolBtn>());
		_icons.Add(ItemArmor.ArmorType.Boots, transform.FindChild("Icons/3.BootsBtn").GetComponent<ToolBtn>());

		foreach (KeyValuePair<ItemArmor.ArmorType, ToolBtn> a in _icons)
		{
			a.Value.Clicked += IconOnClicked;
		}
	}

	private void IconOnClicked(ToolBtn toolBtn)
	{
		OnIconClicked(toolBtn);
	}

	public void SetArmor(ItemStack itemStack, UIAtlas atlas, ItemArmor.ArmorType armorType)
	{
		// The indexer throws KeyNotFoundException for a type that is not one of the four mapped in
		// Awake.
		_icons[armorType].Init(itemStack, atlas);
		_icons[armorType].transform.FindChild("BackgroundIcon").gameObject.SetActive(false);
	}

	public void ClearIcon(ToolBtn toolBtn)
	{
		toolBtn.Clear();
		toolBtn.transform.FindChild("BackgroundIcon").gameObject.SetActive(true);
	}

	public void ClearIcon(ItemArmor.ArmorType type)
	{
		ClearIcon(_icons[type]);
	}
}
