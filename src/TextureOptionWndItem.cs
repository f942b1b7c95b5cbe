/*
 * An option row where a bool toggles the Value object and then shows the current texture pack name
 * as its text; any other value goes straight to the base row.
 */
using Assets.Scripts.Enums;
using System;
using UnityEngine;

public class TextureOptionWndItem : OptionWndItem {
    public TextureOptionWndItem() { }

    #region OptionWndItem

    public override void SetValue<T>(T value) {
        if (value is bool) {
            var enabled = Convert.ToBoolean(value);
            Value.SetActive(enabled);
            base.SetValue(LangResources.TexturePack.CurrentTexturePack);
        } else {
            base.SetValue(value);
        }
    }

    #endregion  OptionWndItem
}
