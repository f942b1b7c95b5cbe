/*
 * Draws a value as up to ten icons, each worth two points, shown full, half or empty. Awake
 * collects child UISprites named by digits into slots, and SetValue then names each slot's sprite.
 * Subclasses set SpritePrefix in AwakeInternal.
 */
using UnityEngine;

public class StatsUIBase : MonoBehaviour
{
    protected string SpritePrefix;
    /// <summary>
    /// Ten slots, so the largest value that can be shown is 20.
    /// </summary>
    protected readonly UISprite[] Sprites = new UISprite[10];

    public UISprite FirstSprite { get { return Sprites[0]; } } 

    public virtual bool Enabled
    {
        get { return gameObject.activeSelf; }
        set { gameObject.SetActive(value); }
    }
    
    public Vector3 Scale
    { 
        get { return transform.localScale; } 
        set { transform.localScale = value; }
    }

    private void Awake()
    {
        AwakeInternal();
    }

    protected virtual void AwakeInternal()
    {
        var sprites = transform.GetComponentsInChildren<UISprite>();
        foreach (var sprite in sprites)
        {
            int result;
            // A child named "3" fills slot 3; children whose names aren't integers are skipped.
            if (int.TryParse(sprite.name, out result))
            {
                Sprites[result] = sprite;
            }
        }
    }
    public virtual void SetValue(int val)
    {
        SetValue(val, SpritePrefix + "-full", SpritePrefix + "-half", SpritePrefix + "-empty");
    }

    protected void SetValue(int val, string fullName, string halfName, string emptyName)
    {
        // Worked trace: a value of 7 gives 3 full icons (7>>1), a half icon in slot 3, and empty
        // icons in slots 4 to 9. Values are clamped to 0..20.
        val = Mathf.Clamp(val, 0, Sprites.Length*2);
        int i = 0;
        for (; i < (val >> 1); i++)
        {
            Sprites[i].spriteName = fullName;
        }
        if (val%2 != 0)
        {
            Sprites[i++].spriteName = halfName;
        }
        for (; i < Sprites.Length; i++)
        {
            Sprites[i].spriteName = emptyName;
        }
    }

}
