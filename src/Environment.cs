/*
 * Switches fog, the sky background and the cloud colours by the kind of block the player camera is
 * inside. Update maps the camera to a map cell. Only when that cell changes does it read the block
 * and classify it, and SetEnvironment runs only when the class differs from the stored one. The
 * Light setter rescales all three colours by a shared brightness factor for the current class.
 */
using System;
using UnityEngine;

public class Environment : MonoBehaviour
{
	[SerializeField]
	private Transform PlayerCamera;

	public CloudController Clouds;
	public Camera BackgroundCamera;

	[SerializeField]
	private Map Map;

	/// <summary>
	/// The int values index BackgroundColors and CloudsColors, so those arrays must keep the order
	/// Air, Water, Lava.
	/// </summary>
	private enum EnvironmentType
	{
		Air,
		Water,
		Lava
	}

	[SerializeField]
	private SunController Sun;
	[SerializeField]
	private StarsController Stars;
	[SerializeField]
	private MoonController Moon;

	#region Colors

	private static readonly Color InWaterBaseColor = new Color32(107, 158, 158, 255);
	private static readonly Color InLavaBaseColor = new Color(0.7254902f, 0.19607843f, 0.19607843f, 1);
	private static readonly Color BackgroundBaseColor = new Color(0.7176471f, 0.83137256f, 0.9254902f, 1);
	private static readonly Color[] BackgroundColors =
	{
		BackgroundBaseColor,
		InWaterBaseColor,
		InLavaBaseColor
	};

	private static readonly Color CloudsBaseColor = Color.white;
	private static readonly Color CloudsInWaterColor = new Color32(98, 161, 161, 255);
	private static readonly Color[] CloudsColors =
	{
		CloudsBaseColor,
		CloudsInWaterColor,
		InLavaBaseColor
	};

	private float _light = 1f;
	public float Light { get { return _light; } set { _light = value; Clouds.Color = CloudsColor(_oldEnvironment); RenderSettings.fogColor = FogColor(_oldEnvironment); BackgroundCamera.backgroundColor = BackgroundColor(_oldEnvironment); } }

	#endregion

	private Vector3i _cameraPos;
	/// <summary>
	/// This starts as Air, so a camera that begins in air never calls SetEnvironment. Fog and
	/// colours then keep their scene values until Light is set or the class changes.
	/// </summary>
	private EnvironmentType _oldEnvironment;

	public void Init(bool isSurvivalMode)
	{
		Sun.SetActive(isSurvivalMode);
		Moon.SetActive(isSurvivalMode);
		Stars.SetActive(isSurvivalMode);
		Clouds.SetActive(OptionsStorage.EnableClouds);
	}

	private void Update()
	{
		var cam = Vector3i.Unity2MapPosition(PlayerCamera.position);

		if (cam != _cameraPos)
		{
			var blockData = Map.GetBlockData(cam);
			var environment = GetEnvironment(blockData);
			if (environment != _oldEnvironment)
			{
				SetEnvironment(environment);
				_oldEnvironment = environment;
			}
			_cameraPos = cam;
		}
	}

	private void SetEnvironment(EnvironmentType et)
	{
		RenderSettings.fogColor = FogColor(et);
		BackgroundCamera.backgroundColor = BackgroundColor(et);
		switch (et)
		{
			case EnvironmentType.Air:
				// With FogDistance 100, air fog runs from 90 to 100. Under water the fog ends at
				// 30 and starts at the camera.
				RenderSettings.fogEndDistance = OptionsStorage.FogDistance;
				RenderSettings.fogStartDistance = RenderSettings.fogEndDistance * 0.9f;
				Clouds.IsVisible = true;
				Clouds.Color = CloudsColor(et);
				break;
			case EnvironmentType.Water:
				RenderSettings.fogEndDistance = OptionsStorage.FogDistance * 0.3f;
				RenderSettings.fogStartDistance = 0f;
				Clouds.IsVisible = false;
				Clouds.Color = BackgroundColor(et);
				break;
			case EnvironmentType.Lava:
				RenderSettings.fogEndDistance = 2f;
				RenderSettings.fogStartDistance = 0f;
				Clouds.IsVisible = false;
				Clouds.Color = BackgroundColor(et);
				break;
			default:
				throw new ArgumentOutOfRangeException("et");
		}
		Logger.Log(Logger.LogComponents.Environment, "Set environment " + et);
	}

	private static EnvironmentType GetEnvironment(BlockData block)
	{
		switch (block.Id)
		{
			// Ids 8 and 9 count as Water, 10 and 11 as Lava, and every other id as Air.
			case 8:
			case 9:
				return EnvironmentType.Water;
			case 10:
			case 11:
				return EnvironmentType.Lava;
			default:
				return EnvironmentType.Air;
		}
	}

	private Color FogColor(EnvironmentType env)
	{
		return BackgroundColors[(int)env] * _light;
	}

	private Color BackgroundColor(EnvironmentType env)
	{
		return BackgroundColors[(int) env] * _light;
	}

	private Color CloudsColor(EnvironmentType env)
	{
		return CloudsColors[(int)env] * _light;
	}
}
