/*
 * Crafting description panel whose text label is resized to 95% of the background every time the
 * background is scaled.
 */
using Assets.Scripts.Multiplayer;
using UnityEngine;

public class CraftDescriptionSection : MonoBehaviour
{
    public UISprite Background;
    public UILabel TextLbl;

    public Vector2 Scale
    {
        get { return Background.GetVector2Scale(); }
        set
        {
            Background.SetVector2Scale(value);
            TextLbl.SetVector2Scale(value * 0.95f);
        }
    }

    public string Text
    {
        get { return TextLbl.text; }
        set { TextLbl.text = value; }
    }
}
