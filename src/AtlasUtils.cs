using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fills an atlas' sprite list from its sprite data text, kept apart from the atlas:
/// one sprite a line, "name x y width height". A blank text leaves the atlas as it is.
/// </summary>
public static class AtlasUtils
{
    public static void LoadSpriteData(UIAtlas atlas, TextAsset spriteData)
    {
        if (atlas == null || spriteData == null || string.IsNullOrEmpty(spriteData.text))
            return;

        var sprites = new List<UISpriteData>();
        foreach (var line in spriteData.text.Split(new[] {'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries))
        {
            var parts = line.Split(' ');
            if (parts.Length < 5)
                continue;
            var last = parts.Length - 4;
            sprites.Add(new UISpriteData
            {
                name = string.Join(" ", parts, 0, last),
                x = int.Parse(parts[last]),
                y = int.Parse(parts[last + 1]),
                width = int.Parse(parts[last + 2]),
                height = int.Parse(parts[last + 3])
            });
        }
        atlas.spriteList = sprites;
    }
}
