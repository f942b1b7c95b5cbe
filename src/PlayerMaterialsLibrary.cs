/*
 * Holds the player materials assigned in the Inspector and exposes the first instance as the
 * static Instance. Later instances are ignored rather than throwing, and Instance is cleared when
 * the registered object is destroyed.
 */
using UnityEngine;

class PlayerMaterialsLibrary : MonoBehaviour
{
    public Material DefaultMaterial;

    public Material CartoonMaterial;

    public Material FuturisticMaterial;

    public Material MarvelMaterial;

    public Material MedievalMaterial;

    public Material MiscMaterial;

    public Material MonsterMaterial;

    public Material SportMaterial;

    public static PlayerMaterialsLibrary Instance { get; private set; }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
