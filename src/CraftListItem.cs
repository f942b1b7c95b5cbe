/*
 * Fills one crafting-recipe row. It shows the recipe result's icon, count and name, and fits the
 * background, label and click collider to a given width. It stores the recipe as the row's value.
 * Label and background turn grey to show whether the recipe can be crafted and whether the row is
 * selected.
 */
using System;
using Assets.Scripts.Multiplayer;
using Assets.Scripts.Tools;
using UnityEngine;

public class CraftListItem : ListItem
{
    public ToolBtn ToolBtn;
    public UISprite LBackground;

    virtual protected void Start () {
    }

    public void Init(Recipe recipe, Func<ItemStack, UIAtlas> getAtlasFunc, float size, int count, bool canBeCrafted)
    {
        var result = recipe.CraftingResult;
        // When the result id is a key in BlockSet.BlockToItemMap, the row shows the mapped item id
        // instead, with the same stack size and durability.
        if (BlockSet.BlockToItemMap.ContainsKey(result.ItemId))
        {
            result = new ItemStack(BlockSet.BlockToItemMap[result.ItemId], result.StackSize, result.ItemDurability);
        }

        ToolBtn.Init(result, getAtlasFunc(result), 0, 1);
        if (count > 0)
            ToolBtn.SetCountLabelText(count.ToString());

        Text = result.DisplayItemName;

        Background.SetVector2Scale(size, Background.height);
        // The label gets what is left of size after the icon at 55% of its width, twice the
        // LBackground width, and Tools.BigMargin. CalculateResultWidth adds the same terms back,
        // so it inverts this.
        Label.width = Mathf.FloorToInt(size - ToolBtn.Icon.width * 0.55f - LBackground.width * 2 - Tools.BigMargin);

        SetValue(recipe);

        CanBeCrafted = canBeCrafted;

        var boxCollider = (BoxCollider) transform.GetComponent<Collider>();
        boxCollider.size = Background.GetVector2Scale();
        // The collider takes the background's size, and its center x is set to half that width, so
        // the box runs from the transform's origin to the full width.
        boxCollider.center = new Vector3(boxCollider.size.x * 0.5f, boxCollider.center.y, boxCollider.center.z);
    }

    public float CalculateResultWidth(float labelWidth)
    {
        return labelWidth + ToolBtn.Icon.width * 0.55f + LBackground.width * 2 + Tools.BigMargin;
    }

    public bool Selected { set { Background.color = value ? UnityEngine.Color.white : UnityEngine.Color.gray; } }
    public bool CanBeCrafted { set { Label.color = value ? UnityEngine.Color.white : UnityEngine.Color.gray; } }
}
