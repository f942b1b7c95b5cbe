/*
 * Skin holds one skin's identity and purchase state, starting at price 100, locked and available.
 * SkinHelper packs the skin and pack indices into OptionsStorage.Skin and unpacks them for
 * SkinPackSet lookups.
 */
using UnityEngine;

public class Skin {
  public readonly int Index;
  public readonly string Id;
  public string Name;

  public Skin(int index, string id) {
    Index = index;
    Id = id;
    Name = id;
    Price = 100;
    IsUnlocked = false;
    IsAvailable = true;
  }

  public bool IsUnlocked { get; set; }
  public bool IsAvailable { get; set; }
  public int Price { get; set; }
}

public static class SkinHelper {
  /// <summary>
  /// Skins sit four per row, so skin 5 gives x 0.25 and y 0.875.
  /// </summary>
  public static Vector2 GetSkinOffset(int skinId) {
    var xScale = (skinId / 4.0f) - Mathf.Floor(skinId / 4.0f);
    var yScale = 1f - Mathf.Floor((skinId / 4f)) * 0.125f;
    var scale = new Vector2(xScale, yScale);
    return scale;
  }

  public static int GetCurrentSkinIndx() {
    return OptionsStorage.Skin & 0xFF;
  }

  public static int GetCurrentSkinPackIndx() {
    return (OptionsStorage.Skin >> 8) & 0xFF;
  }

  public static Skin GetSkin(int packedSkin) {
    var skinIndx = (packedSkin & 0xFF);
    return GetSkinPack(packedSkin).Skins[skinIndx];
  }

  public static SkinPack GetSkinPack(int packedSkin) {
    var packIndx = (packedSkin >> 8) & 0xFF;
    // Index 255, or any index past the list, falls back to the default pack.
    if (packIndx >= SkinPackSet.SkinPacks.Length) // this is index which will get "Default" skin
      return SkinPackSet.DefaulSkinPack;

    return SkinPackSet.SkinPacks[packIndx];
  }

  public static int GetSkinIndx(int packedSkin) {
    return (packedSkin & 0xFF);
  }

  public static int GetSkinPackIndx(int packedSkin) {
    return (packedSkin >> 8) & 0xFF;
  }

  /// <summary>
  /// Pack 1 and skin 3 give 3 | 1&lt;&lt;8 = 259. The -1 defaults become 0xFF bytes, which resolve
  /// to the default pack.
  /// </summary>
  public static void SaveSkin(int skinPackId = -1, int skinId = -1) {
    OptionsStorage.Skin = (short)((skinId & 0xFF) | (skinPackId & 0xFF) << 8);
  } 
}
