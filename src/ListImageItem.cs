/*
 * A list row with an image. Setting the sprite name switches the image object off and on again.
 */
using UnityEngine;

public class ListImageItem : ListItem
{
    public UISprite Image;

    public string Sprite
    {
        get { return Image.spriteName; }
        set 
        { 
            Image.spriteName = value;
            Image.gameObject.SetActive(false);
            Image.gameObject.SetActive(true);
        }
    }
}
