/*
 * Displays one skin in a list: Init fills in the name, price and icon from a Skin and shows the
 * price only while the skin is locked. Update re-checks this every frame, so the price hides once
 * the skin is unlocked. A click anywhere on the object raises Clicked with this view.
 */
using System;
using Assets.Scripts.Tools;
using UnityEngine;

public class SkinItemView : MonoBehaviour
{
    private bool _isSelected;

    public UILabel Name;
    public Transform PriceField;
    public UILabel PriceLabel;
    public UISprite Selection;
    public UISprite SkinIcon;

    public event Action<SkinItemView> Clicked = delegate { };

    /// <summary>
    /// Setting this also shows or hides the Selection sprite.
    /// </summary>
    public bool IsSelected
    {
        get
        {
            return _isSelected;
        }
        set
        {
            _isSelected = value;
            Selection.enabled = value;
        }
    }

    public Skin Skin { get; private set; }

    public void Init(Skin skin, SkinPack skinPack)
    {
        Skin = skin;

        Name.text = skin.Name;

        PriceLabel.text = skin.Price.ToString();
        
        PriceField.gameObject.SetActive(!skin.IsUnlocked);

        IsSelected = false;

        // The icon sprite is looked up by the skin's Id.
        SkinIcon.spriteName = skin.Id;
    }

    /// <summary>
    /// Reads Skin, so Init must run before the first frame update.
    /// </summary>
    public void Update()
    {
        PriceField.gameObject.SetActive(!Skin.IsUnlocked);
    }

    protected void Awake()
    {
        // Registered in Awake, so clicks are routed before Init is called.
        UIEventListener.Get(gameObject).onClick += delegate { OnItemClicked(this); };
    }

    private void OnItemClicked(SkinItemView skinItemView)
    {
        Clicked(skinItemView);
    }
}
