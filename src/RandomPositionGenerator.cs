using UnityEngine;

/// <summary>
/// Random targets for the AI: a block within the horizontal and vertical range of the entity,
/// optionally on the side toward or away from a point, the one the entity likes best
/// (GetBlockPathWeight) of ten tries. Positions are in the engine's frame.
/// </summary>
public static class RandomPositionGenerator
{
	public static Vector3? FindRandomTarget(LivingEntity entity, int horizontal, int vertical)
	{
		return FindRandomTargetBlock(entity, horizontal, vertical, null);
	}

	public static Vector3? FindRandomTargetBlockTowards(LivingEntity entity, int horizontal, int vertical, Vector3 target)
	{
		return FindRandomTargetBlock(entity, horizontal, vertical, target - entity.Position);
	}

	public static Vector3? FindRandomTargetBlockAwayFrom(LivingEntity entity, int horizontal, int vertical, Vector3 target)
	{
		return FindRandomTargetBlock(entity, horizontal, vertical, entity.Position - target);
	}

	private static Vector3? FindRandomTargetBlock(LivingEntity entity, int horizontal, int vertical, Vector3? direction)
	{
		Vector3? best = null;
		var bestWeight = float.MinValue;
		var position = entity.Position;
		for (var i = 0; i < 10; i++)
		{
			var dx = Random.Range(-horizontal, horizontal + 1);
			var dy = Random.Range(-vertical, vertical + 1);
			var dz = Random.Range(-horizontal, horizontal + 1);
			if (direction != null && dx * direction.Value.x + dz * direction.Value.z < 0f)
			{
				continue;
			}
			var x = Mathf.RoundToInt(position.x) + dx;
			var y = Mathf.RoundToInt(position.y) + dy;
			var z = Mathf.RoundToInt(position.z) + dz;
			var weight = entity.GetBlockPathWeight(-x, y, z);
			if (weight > bestWeight)
			{
				bestWeight = weight;
				best = new Vector3(x, y, z);
			}
		}
		return best;
	}
}
