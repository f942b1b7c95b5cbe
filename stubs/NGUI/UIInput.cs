// Stand-in for the UI toolkit's UIInput: a text field shown by its label (the default text while empty,
// stars for a password). It is selected by a click (UICamera); the host's `type PATH TEXT` types into it
// (onChange), and Return while it is selected submits it (onSubmit), with UIInput.current set.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public enum InputType
	{
		Standard,
		AutoCorrect,
		Password,
	}

	public enum KeyboardType
	{
		Default,
		ASCIICapable,
		NumbersAndPunctuation,
		URL,
		NumberPad,
		PhonePad,
		NamePhonePad,
		EmailAddress,
	}

	public static UIInput current;

	public UILabel label;
	public InputType inputType = InputType.Standard;
	public KeyboardType keyboardType = KeyboardType.Default;
	public int characterLimit;
	public Color activeTextColor = Color.white;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mValue = "";
	[SerializeField] string mDefaultText;

	public string defaultText
	{
		get
		{
			if (mDefaultText == null && label != null)
				mDefaultText = label.text;
			return mDefaultText ?? "";
		}
		set
		{
			mDefaultText = value;
			UpdateLabel();
		}
	}

	public string value
	{
		get { return mValue; }
		set
		{
			value = value ?? "";
			if (mValue == value)
				return;
			mValue = value;
			UpdateLabel();
			var previous = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = previous;
		}
	}

	public bool isSelected
	{
		get { return UICamera.selectedObject == gameObject; }
		set
		{
			if (value)
				UICamera.selectedObject = gameObject;
			else if (UICamera.selectedObject == gameObject)
				UICamera.selectedObject = null;
		}
	}

	/// <summary>What the user types: the text within the character limit.</summary>
	public void Type(string text)
	{
		text = text ?? "";
		if (characterLimit > 0 && text.Length > characterLimit)
			text = text.Substring(0, characterLimit);
		value = text;
	}

	public void Submit()
	{
		var previous = current;
		current = this;
		EventDelegate.Execute(onSubmit);
		current = previous;
	}

	void Start()
	{
		UpdateLabel();
	}

	void Update()
	{
		if (isSelected && Input.GetKeyDown(KeyCode.Return))
			Submit();
	}

	void UpdateLabel()
	{
		if (label == null)
			return;
		var shown = defaultText;
		if (!string.IsNullOrEmpty(mValue))
			shown = inputType == InputType.Password ? new string('*', mValue.Length) : mValue;
		label.text = shown;
	}
}
