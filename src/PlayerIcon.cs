/*
 * Character preview showing a skinned model with optional armour, a block worn as a helmet, and a
 * held item. Awake maps each armour type to its models and finds the "Model" child and its
 * Animation. Enabling starts the walk loop and, when rotation is on, a yaw tween that swings back
 * and forth by rescheduling itself. Disabling kills those tweens and resets rotation. While mouse
 * rotation is enabled, dragging with the left button spins the model and marks the user active.
 */
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class PlayerIcon : MonoBehaviour
{
    /// <summary>
    /// Degrees per second per unit of mouse X, applied with Time.deltaTime in Update.
    /// </summary>
    private const float RotationSpeed = -800f;
    private const string Walk = "Walk";
    public UISprite BackgroundOuter;
    private Transform _transform;
    private bool _animRotation;
    private bool _enableRotationByMouse;
    public ItemGO BlockHelmet;
    public ArmorModel[] Boots;
    public ArmorModel[] ChestPlate;
    public ArmorModel[] Helmet;
    public ArmorModel[] Leggins;
    public Renderer[] SkinRenderers;
    private Animation _anim;
    private Vector3 _defaultItemGOPos;
    public ItemGO ItemGO;
    private readonly Dictionary<ItemArmor.ArmorType, ArmorModel[]> _armorModels = new Dictionary<ItemArmor.ArmorType, ArmorModel[]>();
    /// <summary>
    /// Target yaw, flipped in sign on each Rotate call, so the first swing goes to 20.
    /// </summary>
    private int _angle = -20;
    /// <summary>
    /// Local position used for held blocks, which are also drawn at half scale.
    /// </summary>
    private readonly Vector3 _blockItemGOPos = new Vector3(-0.12f, -0.6f, -0.28f);

    public Vector2 Position
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    public Vector2 Scale
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    public Vector2 Size
    {
        get { return new Vector2(BackgroundOuter.width * Scale.x, BackgroundOuter.height * Scale.y); }
    }

    private void Awake()
    {
        _armorModels.Add(ItemArmor.ArmorType.Boots, Boots);
        _armorModels.Add(ItemArmor.ArmorType.Helmet, Helmet);
        _armorModels.Add(ItemArmor.ArmorType.ChestPlate, ChestPlate);
        _armorModels.Add(ItemArmor.ArmorType.Leggins, Leggins);

        // Requires a child named "Model" whose children hold an Animation with a "Walk" clip.
        _transform = transform.FindChild("Model").transform;
        _anim = _transform.GetComponentInChildren<Animation>();
        _anim[Walk].speed = 0.35f;
        _animRotation = true;
    }

    private void OnDisable()
    {
        // Killing tweens ends the self-rescheduling Rotate chain.
        HOTween.Kill(_transform);
        _anim.Stop();
        _transform.rotation = Quaternion.identity;
    }

    private void OnEnable()
    {
        WalkAnimation();
    }

    private void Start()
    {
        // Captured before any SetItemGO moves it, and restored for non-block items.
        _defaultItemGOPos = ItemGO.transform.localPosition;
        foreach (var uiAnchor in transform.GetComponentsInChildren<UIAnchor>())
        {
            // Anchors are destroyed after a half-second delay.
            Destroy(uiAnchor, 0.5f);
        }
    }


    private void Update()
    {
        if (_enableRotationByMouse)
        {
            if (Input.GetMouseButton(0))
            {
                _transform.Rotate(0, (Input.GetAxis("Mouse X")) * RotationSpeed * Time.deltaTime, 0);
                Multiplayer.Instance.IsUserActive = true;
            }
        }
    }

    public void Init(bool playAnimation = true)
    {
        var skinIndx = SkinHelper.GetCurrentSkinIndx();
        var skinPackIndx = SkinHelper.GetCurrentSkinPackIndx();
        Init(skinIndx, skinPackIndx, playAnimation);
    }

    public void Init(int skinIndx, int skinPackIndx, bool playAnimation = true)
    {
        // A null pack entry falls back to the default pack; an out-of-range index is not handled.
        var skinPack = SkinPackSet.SkinPacks[skinPackIndx];
        if (skinPack == null)
        {
            skinPack = SkinPackSet.DefaulSkinPack;
        }

        var skinOffset = SkinHelper.GetSkinOffset(skinIndx);

        for (int i = 0, iLen = SkinRenderers.Length; i < iLen; i++)
        {
            SkinRenderers[i].material = skinPack.Material;
            SkinRenderers[i].material.mainTextureOffset = skinOffset;
        }
        // Only stored; it takes effect at the next OnEnable.
        _animRotation = playAnimation;
    }

    public void RemoveArmor(ItemArmor.ArmorType armorType)
    {
        // Only the four armour types added in Awake are keys; any other type throws.
        foreach (var armorModel in _armorModels[armorType])
        {
            armorModel.gameObject.SetActive(false);
        }

        // Removing the helmet also hides a worn block helmet.
        if (armorType == ItemArmor.ArmorType.Helmet)
        {
            if (BlockHelmet.gameObject.activeSelf)
            {
                BlockHelmet.gameObject.SetActive(false);
            }
        }
    }

    public void WearArmor(ItemArmor.ArmorType armorType, ArmorMaterial.ArmorMaterialType armorMaterialType)
    {
        if (armorType == ItemArmor.ArmorType.Helmet)
        {
            if (BlockHelmet.gameObject.activeSelf)
            {
                BlockHelmet.gameObject.SetActive(false);
            }
        }

        foreach (var armorModel in _armorModels[armorType])
        {
            armorModel.gameObject.SetActive(true);
            armorModel.SetMaterial(armorMaterialType);
        }
    }

    /// <summary>
    /// Wears a block as a helmet. On the first call the armour helmet models are hidden; the stack
    /// is reassigned on every call.
    /// </summary>
    public void WearArmor(ItemStack itemStack)
    {
        if (!BlockHelmet.gameObject.activeSelf)
        {
            BlockHelmet.gameObject.SetActive(true);
            foreach (var armorModel in _armorModels[ItemArmor.ArmorType.Helmet])
            {
                armorModel.gameObject.SetActive(false);
            }
        }
        BlockHelmet.ItemStack = itemStack;
    }


    private void Rotate()
    {
        _angle *= -1;
        // Tweens toward yaw _angle over 3 seconds, ignoring time scale. On completion it calls
        // Rotate by name, so it swings until killed.
        HOTween.To(_transform, 3,
            new TweenParms().Prop("localRotation", new Vector3(_transform.localRotation.x, _angle, _transform.localRotation.z))
                .UpdateType(UpdateType.TimeScaleIndependentUpdate)
                .OnComplete(gameObject, "Rotate"));
    }

    private void WalkAnimation()
    {
        // Divides by timeScale to keep apparent speed at 0.35, e.g. timeScale 0.5 gives 0.7; a
        // zero timeScale keeps 0.35.
        _anim[Walk].speed = Time.timeScale > 0f ? 0.35f / Time.timeScale : 0.35f;
        if (!_anim.IsPlaying(Walk))
        {
            _anim.Play(Walk);
        }

        if (_animRotation)
            Rotate();
    }

    public void SetItemGO(ItemStack item)
    {
        // A null item hides the held item.
        if (item == null)
        {
            ItemGO.gameObject.SetActive(false);
        }
        else
        {
            ItemGO.gameObject.SetActive(true);
            ItemGO.ItemStack = item;
            if (item.Item is ItemBlock)
            {
                ItemGO.transform.localScale = Vector3.one * 0.5f;
                ItemGO.transform.localPosition = _blockItemGOPos;
            }
            else
            {
                ItemGO.transform.localScale = Vector3.one;
                ItemGO.transform.localPosition = _defaultItemGOPos;
            }
        }
    }

    public void RotationByMouse(bool state)
    {
        _enableRotationByMouse = state;
    }
}
