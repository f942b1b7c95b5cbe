/*
 * Base for progress indicators; it records the shutter's scale on Awake so subclasses can scale
 * from it and Reset restores it.
 */
using Assets.Scripts.Multiplayer;
using UnityEngine;

public abstract class ProgressSprite : MonoBehaviour
{
	public UISprite Shutter;
	protected Vector2 InitialScale { get; private set; }

	private void Awake()
	{
		InitialScale = NGUIExtensions.GetVector2Scale(Shutter);
	}

	public abstract void SetProgress(float progress);

	public void Reset()
	{
		Shutter.SetVector2Scale(InitialScale);
	}
}
