/*
 * Dialog window that adds an optional message with a delimiter to DefaultWnd, sets a uniform
 * scale, and shows through the base title-and-buttons Show.
 */
using Assets.Scripts.Enums;
using Assets.Scripts.Multiplayer;
using UnityEngine;

public class DialogWnd : DefaultWnd
{
    #region Public fields

	public UILabel Message;
	public UISprite Delimiter;

	#endregion Public fields

	public void Show(string label, string message, float scale = 1)
	{
		Show(label, message, LangResources.Windows.Ok, LangResources.Windows.Cancel, scale);
	}

    public void Show(string label, string message, string leftBtn, string rightBtn, float scale = 1)
    {
		// Set before the base Show, which replaces it with 0.5 on tablets and desktops when
		// ChangeSize is set.
		transform.localScale = new Vector3(scale, scale, scale);

		if (Message != null)
		{
			// An empty or null message hides both the message and its delimiter.
			if(string.IsNullOrEmpty(message))
			{
				Message.gameObject.SetActive(false);
				Delimiter.gameObject.SetActive(false);
			}
			else 
			{
				Message.text = message;
				Message.gameObject.SetActive(true);
				Delimiter.gameObject.SetActive(true);
			}
		}

		Show(label, leftBtn, rightBtn);
	}
}
