/*
 * Shows a sheep with or without wool. Awake caches the renderer and its original material. Setting
 * IsShaved hides the wool mesh objects and switches to a shaved material matched to the current
 * skin, and clearing it shows them again and restores the original material.
 */
using Assets.Scripts.Mobs;
using UnityEngine;

public class SheepModel : ImportedModel
{
    private bool _isShaved;

    private MeshRenderer _renderer;
    [SerializeField]
    private Transform[] ShavedMesh;

    [SerializeField]
    private Material[] ShavedMaterials;

    private Material _originalMaterial;

    protected override void Awake()
    {
        base.Awake();

        _renderer = RenderersContainer.GetComponentInChildren<MeshRenderer>();

        _isShaved = false;
        // Kept so an unsheared state can always return to the material the model had at awake.
        _originalMaterial = _renderer.material;
    }

    public bool IsShaved
    {
        get
        {
            return _isShaved;
        }
        set
        {
            foreach (var meshObjec in ShavedMesh)
            {
                // The wool objects are active only while the sheep is unsheared.
                meshObjec.gameObject.SetActive(!value);
            }

            var material = value ? GetShavedMaterial() : _originalMaterial;
            _renderer.material = material;

            _isShaved = value;
        }
    }

    private Material GetShavedMaterial()
    {       
        // The shaved material is looked up by name: a skin named White needs a material named
        // WhiteShaved.
        var materialName = Skin.name + "Shaved";
        Material material = null;
        foreach (var item in ShavedMaterials)
        {
            if (item.name.Equals(materialName))
            {
                material = item;
            }
        }
        // The loop keeps the last match, and without any match the first shaved material is used.
        return material ?? ShavedMaterials[0];
    }   
}
