/*
 * Groups skins that share one material and derives their unlocked state from purchases in the
 * Account captured at construction. Skins in the "default" pack are always treated as unlocked.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinPack {
  public readonly string Id;
  public string Name;
  public readonly Material Material;
  private bool _isUnlocked;

  private readonly Account _account;

  public List<Skin> Skins { get; private set; }

  public SkinPack(string id, Material material) {
    Id = id;
    Name = id;
    Material = material;
    _account = Account.Instance;
    Skins = new List<Skin>();
  }

  public bool IsUnlocked {
    get {
      Update();
      return _isUnlocked;
    }
  }

  /// <summary>
  /// Drops unavailable skins and returns the pack for chaining, so a skin's list position can
  /// differ from its Index.
  /// </summary>
  public SkinPack Init(params Skin[] skins) {
    foreach (var skin in skins) {
      if (!skin.IsAvailable)
        continue;
      if (_account.IsItemAlreadyBought(skin.Id) || Id == "default") {
        skin.IsUnlocked = true;
      }
      
      Skins.Add(skin);
    }

    return this;
  }

  /// <summary>
  /// Runs on every IsUnlocked read. The pack counts as unlocked when unlocked skins equal available
  /// ones, and outside the default pack only skins StoreManager knows are counted.
  /// </summary>
  public void Update() {
    int countOfUnlockedSkins = 0;
    int countOfAvailableSkins = 0;
    foreach (var skin in Skins) {
      var item = StoreManager.Instance.GetItem(skin.Id);
      // Default pack depends on unknown items. For example, if one item is configured as available = TRUE, but we don't have its definition in Market.
      if (Id == "default") {
        if (skin.IsAvailable) {
          countOfAvailableSkins++;
        }
      } else if (skin.IsAvailable && item != null) {
        countOfAvailableSkins++;
      }
      if ((_account.IsItemAlreadyBought(skin.Id) && item != null) || Id == "default") {
        countOfUnlockedSkins++;
        skin.IsUnlocked = true;
      }
    }
    _isUnlocked = countOfUnlockedSkins == countOfAvailableSkins;
  }

  /// <summary>
  /// Records a purchase for every available skin.
  /// </summary>
  public void OnUnlockSkinPack() {
    foreach (var skin in Skins) {
      if (!skin.IsAvailable)
        continue;
      _account.AddPurchase(skin.Id);
      skin.IsUnlocked = true;
    }
  }

  public int GetSkinIndx(string skinId) {
    for (var i = 0; i < Skins.Count; ++i) {
      var skin = Skins[i];
      if (skin.Id == skinId)
        return skin.Index;
    }

    return -1;
  }
}
