/*
 * Shows an item stack on the player model. It copies the ItemGo's mesh and materials into the
 * model's renderer and keeps the mesh's vertex colours as base lighting for later light changes.
 */
using Assets.Scripts.Mobs;
using UnityEngine;

public class PlayerModel : GeneratedModel
{
    public ItemGO ItemGo { get; set; }

    /// <summary>
    /// ItemGo must be assigned before Start, because the MeshFilter is taken from its children
    /// here.
    /// </summary>
    private void Start()
    {
        MeshFilter = ItemGo.GetComponentInChildren<MeshFilter>();
    }

    public override void SetMesh(Mesh mesh, params Material[] materials)
    {
        var rend = ItemGo.Model.GetComponentInChildren<Renderer>();
        rend.sharedMaterials = materials;

        MeshFilter.sharedMesh = mesh;

        BaseLighting = mesh.colors32;
    }

    public void SetItem(ItemStack itemStack, byte lightLevel)
    {
        ItemGo.ItemStack = itemStack;
        SetMesh(ItemGo.ModelMesh.mesh, ItemGo.CurrentMaterials);
        // Runs after SetMesh, so the light level is applied to the newly stored base lighting.
        SetLightForcibly(lightLevel);
    }

    public override void SetLight(byte lightLevel)
    {
        if (BaseLighting == null) //model hide
            return;

        base.SetLight(lightLevel);
    }
}
