/*
 * Maps the time of day to a light-level offset and reapplies lighting when it changes. Once
 * SubscribeForTicks hooks OnTick to the timer, each tick computes the offset from the day phase.
 * Only a new value is stored, announced through CurrentLightLevelOffsetChanged, pushed to
 * LightComputer and the environment, and followed by marking all chunklet lighting dirty. The
 * offset is static, so every instance shares it and each construction resets it to 0.
 */
using System;

public class SunLightController
{
	private readonly Map _map;
	
	private readonly Environment _environment;

	private readonly TimeController _timer;

	public static event Action LightLevelOffsetChanged;

	public event Action<int> CurrentLightLevelOffsetChanged;

	private static int _currentLightLevelOffset;
	
	public SunLightController(Map map, Environment environment, TimeController timer)
	{
		if (map == null)
		{
			throw new ArgumentNullException("map");
		}

		if (environment == null)
		{
			throw new ArgumentNullException("environment");
		}

		if (timer == null)
		{
			throw new ArgumentNullException("timer");
		}

		_map = map;
		_environment = environment;
		_timer = timer;

		_currentLightLevelOffset = 0;
	}

	private static void OnLightLevelOffsetChanged()
	{
		if (LightLevelOffsetChanged != null)
		{
			LightLevelOffsetChanged();
		}
	}

	public static int CurrentLightLevelOffset
	{
		get { return _currentLightLevelOffset; }
	}

	public void SubscribeForTicks()
	{
		if (_timer != null)
		{
			_timer.Tick += OnTick;
		}
	}

	private void OnCurrentLightLevelOffsetChanged(int value)
	{
		if (CurrentLightLevelOffsetChanged != null)
		{
			CurrentLightLevelOffsetChanged(value);
		}
	}

	private void SetCurrentLightLevelOffset(int value)
	{
		if (CurrentLightLevelOffset == value)
		{
			return;
		}
	}

	/// <summary>
	/// Chunklets still building or with an empty mesh are skipped; the rest are only flagged dirty
	/// here.
	/// </summary>
	public void UpdateMap()
	{
		Chunklet chunklet;

		var chunks = _map.Chunks;
		var chunksCountX = chunks.GetLength(0);
		var chunksCountY = chunks.GetLength(1);

		for (var chunkX = 0; chunkX < chunksCountX; chunkX++)
		{
			for (var chunkY = 0; chunkY < chunksCountY; chunkY++)
			{
				var chunk = chunks[chunkX, chunkY];
				if (chunk == null)
				{
					continue;
				}

				for (var chunkletNumber = 0; chunkletNumber < chunk.Chunklets.Length; chunkletNumber++)
				{
					chunklet = chunk.Chunklets[chunkletNumber];

					if (chunklet.IsBuilding || chunklet.IsMeshEmpty)
					{
						continue;
					}

					chunklet.SetLightDirty();
				}
			}
		}
	}

	private void OnTick()
	{
		var lightOffset = GetLightOffset();

		if (_currentLightLevelOffset == lightOffset)
		{
			return;
		}

		UpdateLighting(lightOffset);
	}

	/// <summary>
	/// Day gives 0 and night -11; sunset and sunrise ramp by one step per 200 ticks with integer
	/// truncation. Example: DayTicks 12600 gives (11800-12600)/200 = -4, and 22200 gives -11 +
	/// 200/200 = -10.
	/// </summary>
	private int GetLightOffset()
	{
		var offset = 0;
		if (TimeController.IsDay())
		{
			offset = 0;
		}
		else if (TimeController.IsSunSet())
		{
			offset = (11800 - _timer.DayTicks) / 200;
		}
		else if (TimeController.IsNight())
		{
			offset = -11;
		}
		else if (TimeController.IsSunRise())
		{
			offset = -11 + (_timer.DayTicks - 22000) / 200;
		}
		
		return offset;
	}

	private void UpdateLighting(int lightOffset)
	{
		// Stored before raising the event so handlers reading CurrentLightLevelOffset see the new
		// value.
		_currentLightLevelOffset = lightOffset;
		OnCurrentLightLevelOffsetChanged(lightOffset);
		UpdateMap();

		LightComputer.SetUnknownLightIntensity(lightOffset);

		var light = LightComputer.GetLightIntensity(lightOffset);
		_environment.Light = light;
	}
}
