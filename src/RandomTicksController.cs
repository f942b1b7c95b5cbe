using System;
using UnityEngine;

/// <summary>
/// Schedules the random tick's update for blocks
/// </summary>
public class RandomTicksController
{
	private readonly Map _map;

	private readonly System.Random _rnd = new System.Random();

	public RandomTicksController(Map map)
	{
		_map = map;
	}

	public void SubscribeEvent()
	{
		TimeController.Instance.SubscribeToTicksCustom(UpdateTick, 5);
	}

	public void UnSubscribeEvent()
	{
		TimeController.Instance.UnsubscribeFromTicksCustom(UpdateTick, 5);
	}

	/// <summary>
	/// The tick update for all chunks.
	/// </summary>
	public void UpdateTick()
	{
		Chunk chunk;
		var chunks = _map.Chunks;
		var chunksCountX = chunks.GetLength(0);
		var chunksCountY = chunks.GetLength(1);

		for (var chunkX = 0; chunkX < chunksCountX; chunkX++)
		{
			for (var chunkY = 0; chunkY < chunksCountY; chunkY++)
			{
				chunk = chunks[chunkX, chunkY];

				// Every tick updates about 30% of all the chunks.
				if (_rnd.NextDouble() < 0.3f && chunk != null && !chunk.IsDisposed)
				{
					chunk.UpdateTick();
				}
			}
		}
	}
}
