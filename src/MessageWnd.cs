/*
 * Puts the text into TextLabel, then opens the base window with an OK button.
 */
using Assets.Scripts.Enums;

public class MessageWnd : DefaultWnd
{
    public UILabel TextLabel;

    public void Show(string wndName, string text)
    {
        TextLabel.text = text;
        Show(wndName, LangResources.Windows.Ok, null);
    }
}
