// Stand-in for the UI toolkit's sprites: UIBasicSprite, UISprite (a named sprite of an atlas),
// UITexture (a widget showing a whole texture), UIAtlas and UISpriteData (the atlas' sprite list).
using System.Collections.Generic;
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
}

public class UISprite : UIBasicSprite
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas
	{
		get { return mAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;

	public Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}
}

public class UISpriteData
{
	public string name = "Sprite";
	public int x;
	public int y;
	public int width;
	public int height;
}

public class UIAtlas : MonoBehaviour
{
	[SerializeField] Material material;
	[SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();

	public Material spriteMaterial
	{
		get { return material; }
		set { material = value; }
	}

	public List<UISpriteData> spriteList
	{
		get { return mSprites; }
		set { mSprites = value; }
	}

	public Texture texture
	{
		get { return material != null ? material.mainTexture : null; }
	}

	public void MarkSpriteListAsChanged()
	{
	}
}
