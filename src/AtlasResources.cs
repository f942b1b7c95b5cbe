/*
 * Keeps one scene-wide set of block and item atlases for the selected texture pack. Awake
 * registers the singleton, finds four shaders, builds the atlases and listens for pack changes;
 * each change rebuilds them and raises UpdateAtlas so listeners can read the new materials. Block
 * atlases are four clones of the matching pack atlas that differ only in shader, while the item
 * atlas is the pack asset itself.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;


public class AtlasResources : MonoBehaviour
{
    public Atlas[] BlockAtlases;
    public Atlas[] ItemAtlases;

    private Shader _opaqueShader;
    private Shader _transparentShader;
    private Shader _waterShader;
    private Shader _lavaShader;

    private Action _updateAtlas;

    /// <summary>
    /// The synchronized accessors take a lock while handlers are added or removed.
    /// </summary>
    public event Action UpdateAtlas
    {
        [MethodImpl(MethodImplOptions.Synchronized)]
        add { _updateAtlas += value; }
        [MethodImpl(MethodImplOptions.Synchronized)]
        remove { _updateAtlas -= value; }
    }
    public Atlas OpaqueAtlas { get; private set; }

    public Atlas TransparentAtlas { get; private set; }
    public Atlas WatertAtlas { get; private set; }
    public Atlas LavaAtlas { get; private set; }

    public Atlas ItemAtlas { get; private set; }

    public static AtlasResources Instance { get; private set; }

    private void Awake()
    {

        // A second instance throws instead of replacing the first, so only one is registered until
        // OnDestroy clears it.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            throw new Exception("Dublicate AtlasResources instantiation");
        }
        _opaqueShader = Shader.Find("Custom/Vertex color unlit");
        _lavaShader = Shader.Find("Custom/UnlitAlphaTransparent");
        _transparentShader = Shader.Find("Custom/Transparent vertex color unlit");
        _waterShader = Shader.Find("Mobile/Particles/Additive");
        // The stored pack number maps onto AtlasTypeEnum by value, 0 being Classic through 3
        // Technology.
        Atlas.AtlasTypeEnum type = (Atlas.AtlasTypeEnum)Enum.ToObject(typeof(Atlas.AtlasTypeEnum), OptionsStorage.TexturePack);
        InitBlockAtlas(type);
        InitItemAtlas(type);
        OptionsStorage.TexturePackChanged += OnTexturePackChanged;


    }

    private void OnDestroy()
    {
        // Unsubscribing stops the static options event from calling into a destroyed component.
        OptionsStorage.TexturePackChanged -= OnTexturePackChanged;
        Instance = null;
    }

    private void InitBlockAtlas(Atlas.AtlasTypeEnum type)
    {
        Atlas atlas = null;
        // A later match overwrites an earlier one; with no match the first entry is used, so an
        // empty array would throw.
        for (int i = 0; i < BlockAtlases.Length; ++i)
        {
            if (BlockAtlases[i].AtlasType == type)
            {
                atlas = BlockAtlases[i];
            }
        }

        if (atlas == null)
        {
            atlas = BlockAtlases[0];
        }
        // This runs only on a rebuild, where the previous clones' materials are destroyed before
        // new clones replace them.
        if (OpaqueAtlas != null)
        {
            Destroy(OpaqueAtlas.GetMaterial());
            Destroy(TransparentAtlas.GetMaterial());
            Destroy(WatertAtlas.GetMaterial());
            Destroy(LavaAtlas.GetMaterial());
        }
        OpaqueAtlas = atlas.Clone();
        OpaqueAtlas.GetMaterial().shader = _opaqueShader;

        TransparentAtlas = atlas.Clone();
        TransparentAtlas.GetMaterial().shader = _transparentShader;

        WatertAtlas = atlas.Clone();
        WatertAtlas.GetMaterial().shader = _waterShader;

        LavaAtlas = atlas.Clone();
        LavaAtlas.GetMaterial().shader = _lavaShader;
    }

    private void InitItemAtlas(Atlas.AtlasTypeEnum type)
    {
        // The item atlas is not cloned, so its shader is set on the asset's own material; it is
        // not cleared first either, so a rebuild with no match keeps the previous item atlas.
        for (int i = 0; i < ItemAtlases.Length; ++i)
        {
            if (ItemAtlases[i].AtlasType == type)
            {
                ItemAtlas = ItemAtlases[i];
            }
        }

        if (ItemAtlas == null)
        {
            ItemAtlas = ItemAtlases[0];
        }
        ItemAtlas.GetMaterial().shader = _transparentShader;
    }

    private void OnTexturePackChanged()
    {
        Atlas.AtlasTypeEnum type = (Atlas.AtlasTypeEnum)Enum.ToObject(typeof(Atlas.AtlasTypeEnum), OptionsStorage.TexturePack);
        InitBlockAtlas(type);
        InitItemAtlas(type);
        // Listeners run only after every atlas has been rebuilt.
        if (_updateAtlas != null)
        {
            _updateAtlas();
        }

    }

    public Atlas[] GetAtlases()
    {
        // The order is opaque, transparent, water, lava, item; GetBlockMaterials returns the first
        // four materials in the same order.
        return new Atlas[] { OpaqueAtlas, TransparentAtlas, WatertAtlas, LavaAtlas, ItemAtlas };
    }

    public Material[] GetBlockMaterials()
    {
        Material[] materials = {
            OpaqueAtlas.GetMaterial(),
            TransparentAtlas.GetMaterial(),
            WatertAtlas.GetMaterial(),
            LavaAtlas.GetMaterial(),
        };
        return materials;
    }

    public Material[] GetItemMaterials()
    {
        Material[] materials = {
            ItemAtlas.GetMaterial()
        };
        return materials;
    }
}
