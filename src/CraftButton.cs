/*
 * A clickable recipe button whose background sprite and collider are resized together. Its
 * ingredient slots are laid out in one row when wide enough, otherwise in two columns. Awake
 * routes clicks on the background to the Clicked event. Init fills each slot from a recipe
 * component with the player's count of that item, and clears the remaining slots.
 */
using System;
using Assets.Scripts.Multiplayer;
using UnityEngine;

public class CraftButton : MonoBehaviour
{
    public UISprite Background;
    public UITablePositioned Table;
    public ToolBtn[] Items;

    private BoxCollider _boxCollider;

    public event System.Action Clicked;

    public Vector2 BottomLeftCorner
    {
        get
        {
            Vector3 lPos = transform.localPosition;
            // The transform is the top-left corner, so the bottom edge lies Scale.y below it.
            return new Vector2(lPos.x, transform.localPosition.y - Scale.y);
        }
    }
 
    public Vector2 Scale
    {
        get { return Background.GetVector2Scale(); }
        set
        {
            Background.SetVector2Scale(value);

            if (_boxCollider == null)
            {
                _boxCollider = (BoxCollider)GetComponent<Collider>();
            }

            _boxCollider.size = value;
            // The collider is centred on the sprite, which extends right and down from the
            // transform.
            _boxCollider.center = new Vector3(value.x * 0.5f, -value.y * 0.5f, _boxCollider.center.z);

            // Width per slot after removing the table offset on both sides and three doubled
            // paddings, e.g. (300 - 2*10 - 3*10) / 4 = 62.5. Items must not be empty, since
            // Items[0] is read next.
            var library = (value.x - Table.transform.localPosition.x * 2f - 3f * (Table.padding.x * 2f)) / Items.Length;
            var i = Items[0].Scale;
            if (library > i.x)
            {
                // Single row: every slot becomes a square of that width, and the table is centred
                // vertically.
                Table.columns = 0;

                for (int j = 0; j < Items.Length; j++)
                {
                    Items[j].Scale = new Vector2(library, library);
                }

                var t = Table.transform.localPosition;
                t.y = -(value.y * 0.5f - Table.padding.y - library * 0.5f);
                Table.transform.localPosition = t;
            }
            else
            {
                // Too narrow: two columns at the current slot size, with the table centred in both
                // directions.
                Table.columns = 2;
                Table.transform.localPosition = new Vector2((value.x - (Items.Length / Table.columns * i.x + (Items.Length - 1) * Table.padding.x)) * 0.5f, -(value.y - Table.columns * (Table.padding.y + i.y)) * 0.5f);
            }
        }
    }

    public void HideToolButtonsBackgrounds()
    {
        for (int i = 0; i < Items.Length; i++)
        {
            Items[i].BackgroudSprite.gameObject.SetActive(false);
        }
    }

    public Vector2 TopRightCorner
    {
        get
        {
            Vector3 lPos = transform.localPosition;
            return new Vector2(lPos.x + Scale.x, transform.localPosition.y);
        }
    }

    private void OnClicked()
    {
        if (Clicked != null)
        {
            Clicked();
        }
    }

    private void Awake()
    {
        UIEventListener.Get(Background.gameObject).onClick += delegate { OnClick(); };
    }


    private void OnClick()
    {
        OnClicked();
    }

    public void Init(Recipe recipe, Func<ItemStack, UIAtlas> getAtlasFunc, InventoryPlayer inventory)
    {
        for (int i = 0; i < Items.Length; i++)
        {
            // Slots past the recipe's components, or all slots when recipe is null, are cleared.
            if (recipe != null && i < recipe.Components.Length)
            {
                ItemStack ingredient = recipe.Components[i];
                ToolBtn toolBtn = Items[i];
                var itemCount = inventory.GetItemCount(ingredient.ItemId, ingredient.ItemDurability);
                toolBtn.Init(ingredient, getAtlasFunc(ingredient), (byte)itemCount);
                // Label reads "have/need", with counts above 99 shown as "99+".
                var t = itemCount <= 99 ? itemCount.ToString() : "99+";
                toolBtn.SetCountLabelText(string.Format("{0}/{1}", t, ingredient.StackSize));
            }
            else
            {
                Items[i].Clear();
            }
        }
    }

}
