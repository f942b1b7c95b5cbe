/*
 * A room row whose lock and read-only icons are driven by their game objects' active state, with a
 * bottom label for user counts and rating.
 */
using UnityEngine;

public class RoomListItem : ListItem
{
    public UILabel BottomLabel;
    public UISprite LockSprite;
    public UISprite ReadOnlySprite;

    public bool HasPassword
    {
        get { return LockSprite.gameObject.activeSelf; }
        set { LockSprite.gameObject.SetActive(value); }
    }

    public bool IsReadOnly
    {
        get { return ReadOnlySprite.gameObject.activeSelf; }
        set
        {
            ReadOnlySprite.gameObject.SetActive(value);
            // With no lock icon the read-only icon moves to x = 165, so HasPassword must be set
            // before IsReadOnly, as SearchWnd does.
            if (!HasPassword) 
                ReadOnlySprite.transform.localPosition = new Vector3(165, ReadOnlySprite.transform.localPosition.y, ReadOnlySprite.transform.localPosition.z);
        }
    }

    public void SetBottomText(RoomPack item)
    {
        BottomLabel.text = string.Format(Language.Get("RoomListItem_RATING"), item.UserCount, item.MaxUserCount, item.Rating);
    }
}
