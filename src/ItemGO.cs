/*
 * Unity component that shows the held item's mesh, or a bare-hand mesh textured with the current
 * skin pack when nothing is held, and drives the tool animations. Assigning ItemStack rebuilds the
 * mesh and materials. That needs Awake to have looked up the MeshFilter and Renderer under Model
 * first. Atlas updates reassign the same stack to rebuild it. OnEat and OnHitTargetBlock raise
 * static events shared by every instance.
 */
using System;
using UnityEngine;

public class ItemGO : MonoBehaviour {
    private const string BuildAnimationStr = "BuildTool";
    private const string DigAnimationStr = "DigTool";
    private const string EatAnimationStr = "EatAnimation";
    private const string WalkAnimationStr = "WalkTool";

    public Transform Model;

    public Material Skins;
	
	private Mesh _emptyHandMesh;
    private Material[] _emptyMaterials;

	private Vector3 _initialRot;
    private ItemStack _itemStack;
    
    public Material[] CurrentMaterials { get; private set; }
    public bool IsLeftHanded { set { } }

    public bool IsWalk { get; private set; }

	public ItemStack ItemStack
	{
		get
		{
			return _itemStack;
		}
		set
		{
            // Null means an empty hand: the hand mesh is rebuilt into the existing _emptyHandMesh
            // and given the selected skin pack's material.
            if (value == null)
            {
                var skin = SkinPackSet.SkinPacks[SkinHelper.GetCurrentSkinPackIndx()];
                _modelRenderer.sharedMaterial = skin.Material;

                var meshData = HandBuilder.BuildHand();
                _emptyHandMesh = meshData.ToMesh(_emptyHandMesh);
                // Mesh data is released once converted to a Unity mesh.
                MeshData.Dispose(meshData);

                ModelMesh.sharedMesh = _emptyHandMesh;
                CurrentMaterials = new[] {skin.Material};
            }
            else
            {
                var item = value.Item;

                _modelRenderer.sharedMaterials = item.GetMaterial();
                // The durability is passed to BuildTool truncated to a byte.
                var meshData = item.BuildTool((byte)value.ItemDurability);
                ModelMesh.sharedMesh = meshData.ToMesh(ModelMesh.sharedMesh);
                MeshData.Dispose(meshData);

                CurrentMaterials = item.GetMaterial();
            }
            _itemStack = value;
		}
	}

    public MeshFilter ModelMesh { get; set; }
    private Renderer _modelRenderer;

    private void Awake()
    {
        ModelMesh = Model.GetComponentInChildren<MeshFilter>();
        _modelRenderer = Model.GetComponentInChildren<Renderer>();

        var meshData = HandBuilder.BuildHand();
        _emptyHandMesh = meshData.ToMesh(_emptyHandMesh);
        MeshData.Dispose(meshData);

        // Puts the build animation on layer 1, above the default layer, so it takes precedence
        // over clips on layer 0.
        if (GetComponent<Animation>() != null)
            GetComponent<Animation>()[BuildAnimationStr].layer = 1;

        _emptyMaterials = new[] {Skins};

        _initialRot = transform.localRotation.eulerAngles;

        // Subscribes to atlas changes; OnDestroy removes this handler.
        AtlasResources.Instance.UpdateAtlas += OnAtlasUpdate;
    }

    private void OnDestroy()
    {
        // The atlas singleton may already be gone during shutdown, hence the null check before
        // unsubscribing.
        if (AtlasResources.Instance != null)
        {
            AtlasResources.Instance.UpdateAtlas -= OnAtlasUpdate;
        }
        Destroy(_emptyHandMesh);
    }

	public void BuildAnimation (bool once)
	{
        // once plays the clip a single time; otherwise it loops until a Stop call switches it to
        // Once.
        GetComponent<Animation>()[BuildAnimationStr].wrapMode = !once ? WrapMode.Loop : WrapMode.Once;
        GetComponent<Animation>().Play(BuildAnimationStr);	
	}

    public void DigAnimation(bool once)
    {
        GetComponent<Animation>()[DigAnimationStr].wrapMode = !once ? WrapMode.Loop : WrapMode.Once;
        GetComponent<Animation>().Play(DigAnimationStr);			
    }

    public void EatAnimation(bool once)
    {
        GetComponent<Animation>()[EatAnimationStr].wrapMode = !once ? WrapMode.Loop : WrapMode.Once;
        GetComponent<Animation>().Play(EatAnimationStr);
    }

    public static event Action Eat;

    public void OnEat()
    {
        if (Eat != null)
            Eat();
    }

    public static event Action HitTargetBlock;

    public void OnHitTargetBlock()
    {
        if (HitTargetBlock != null)
            HitTargetBlock();
    }

    public void ReInit ()
	{
		// Only an empty hand is rebuilt, picking up the currently selected skin pack; a held item
		// is left as is.
		if (ItemStack == null)
            ItemStack = null;
	}

	public void StopBuildAnimation ()
	{
        // Switching a looping clip to Once lets it finish its current cycle and stop instead of
        // cutting it off.
        if (GetComponent<Animation>()[BuildAnimationStr].wrapMode == WrapMode.Loop)
            GetComponent<Animation>()[BuildAnimationStr].wrapMode = WrapMode.Once;		
	}

    public void StopDigAnimation()
    {
        if (GetComponent<Animation>()[DigAnimationStr].wrapMode == WrapMode.Loop)
            GetComponent<Animation>()[DigAnimationStr].wrapMode = WrapMode.Once;
    }

    public void StopEatAnimation()
    {
        if (GetComponent<Animation>()[EatAnimationStr].wrapMode == WrapMode.Loop)
            GetComponent<Animation>()[EatAnimationStr].wrapMode = WrapMode.Once;
    }

    public void WalkAnimation(bool state)
    {
        if (state)
        {
            // Walking fades in with CrossFade and is stopped outright; IsWalk records the
            // requested state.
            GetComponent<Animation>().CrossFade(WalkAnimationStr);
        }
        else
        {
            GetComponent<Animation>().Stop(WalkAnimationStr);
        }

        IsWalk = state;
    }

    public void StopAllAnimations()
    {
        StopBuildAnimation();
        StopDigAnimation();
        StopEatAnimation();
        WalkAnimation(false);
    }

    private void OnAtlasUpdate()
    {
        // Reassigning the same stack reruns the setter, rebuilding mesh and materials against the
        // updated atlas.
        ItemStack = _itemStack;
    }
}
