/*
 * Gives each armor renderer its own copy of a shared material and selects the look for an armor
 * type by moving the main texture offset of that copy.
 */
using UnityEngine;

public class ArmorModel : MonoBehaviour
{
    public Material MaterialPrefab;
    
    private void Awake()
    {
        // Copying MaterialPrefab means offset changes made in SetMaterial affect only this
        // object's renderer and leave the prefab material, and any other renderer using it,
        // unchanged.
        GetComponent<Renderer>().material = new Material(this.MaterialPrefab);
    }

    /// <summary>
    /// Each type shifts the texture by 0 or 0.5 on x and y, which gives four distinct offsets; any
    /// other enum value throws ArgumentOutOfRangeException and leaves the current offset as it was.
    /// </summary>
    public void SetMaterial(ArmorMaterial.ArmorMaterialType type)
    {
        switch (type)
        {
            case ArmorMaterial.ArmorMaterialType.Leather:
                GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0, 0);
                break;

            case ArmorMaterial.ArmorMaterialType.Iron:
                GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.5f, 0);
                break;

            case ArmorMaterial.ArmorMaterialType.Gold:
                GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0, 0.5f);
                break;

            case ArmorMaterial.ArmorMaterialType.Diamond:
                GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.5f, 0.5f);
                break;
            
            default:
                throw new System.ArgumentOutOfRangeException("type");
        }
    }
}
