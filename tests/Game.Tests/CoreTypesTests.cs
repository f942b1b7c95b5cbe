using System.Collections.Generic;
using Assets.Scripts.Tools;
using UnityEngine;
using Xunit;

public class CoreTypesTests
{
	[Fact]
	public void EnginePositionGivesTheBlockItIsInWithHalvesRoundedUpAndXMirrored()
	{
		// Blocks are centred on whole numbers: feet at y 2.5 stand on block 2 inside cell 3.
		var engine = new Vector3(1.5f, 2.5f, 0.5f);
		Vector3i block = Vector3i.Unity2MapPosition(engine);
		Assert.Equal(new Vector3i(-1, 3, 1), block);
		Assert.Equal(new Vector3(1f, 3f, 1f), Vector3i.Map2UnityPosition(block));
		// A hit point mirrored by the scripts' own InvertXCoord and cast lands on the same block.
		Assert.Equal(block, (Vector3i)engine.InvertXCoord());
		// East is map -x, the engine's +x.
		Assert.Equal(1f, Vector3i.Map2UnityPosition((Vector3i)CardinalDirections.East).x);
	}

	[Fact]
	public void SubstractListsTheCellsLeftBehindByAShiftedWindowAndDropsOldListContents()
	{
		var list = new List<Vector2i> { new Vector2i(9, 9) };
		var oldBounds = new Bounds2i { Min = new Vector2i(0, 0), Max = new Vector2i(2, 2) };
		var newBounds = new Bounds2i(new Vector2i(2, 1), 1);

		oldBounds.Substract(newBounds, ref list);

		Assert.Equal(new[] { new Vector2i(0, 0), new Vector2i(0, 1), new Vector2i(0, 2) }, list);
		newBounds.Substract(oldBounds, ref list);
		Assert.Equal(new[] { new Vector2i(3, 0), new Vector2i(3, 1), new Vector2i(3, 2) }, list);
	}

	[Fact]
	public void MovementIsClippedAtBlockBoxesAsEntityMovesFallThenWalk()
	{
		AABB.AABBPool.CleanPool();
		// Boxes as Block.GetCollisionBoundingBox builds them: map (x, y, z) is centred on engine -x.
		AABB ground = AABB.AABBPool.GetAABB(-0.5f, 0.5f, -0.5f, 0.5f, 1.5f, 0.5f);   // map (0, 1, 0)
		AABB wall = AABB.AABBPool.GetAABB(0.5f, 1.5f, -0.5f, 1.5f, 2.5f, 0.5f);      // map (-1, 2, 0)
		AABB aside = AABB.AABBPool.GetAABB(0.5f, 1.5f, 0.5f, 1.5f, 2.5f, 1.5f);      // map (-1, 2, 1)
		AABB entity = AABB.NewBoundingBox(-0.3f, 2f, -0.3f, 0.3f, 3.8f, 0.3f);

		float y = -1f;
		foreach (var box in new[] { ground, wall, aside })
			y = box.CalculateYOffset(entity, y);
		entity.Offset(0f, y, 0f);
		Assert.Equal(1.5f, entity.MinY, 4);

		float x = 1f;
		foreach (var box in new[] { ground, wall, aside })
			x = box.CalculateXOffset(entity, x);
		Assert.Equal(0.2f, x, 4);

		// Standing on the ground touches it but does not intersect it.
		Assert.False(entity.IntersectWith(ground));
		Assert.True(entity.AddCoord(0f, -0.1f, 0f).IntersectWith(ground));
	}

	[Fact]
	public void GameClockStartsAtSixAndPeriodsWrapOverMidnight()
	{
		// The wake-up time after sleeping (Game.cs: next day's tick 23399) is 5:23, during sunrise.
		var wakeUp = new TimeDate(24000u + 23399u);
		var sunrise = new TimeDatePeriod(new TimeDate(4, 30, 0), new TimeDate(6, 0, 0));
		var night = new TimeDatePeriod(new TimeDate(19, 30, 0), new TimeDate(4, 30, 0));

		Assert.Equal(0u, new TimeDate(6, 0, 0).Ticks);
		Assert.True(sunrise.IsContains(wakeUp));
		Assert.False(night.IsContains(wakeUp));
		Assert.True(night.IsContains(new TimeDate(2, 0, 0)));
		Assert.Equal(0.5f, sunrise.InverseLerp(new TimeDate(5, 15, 0)), 3);
	}

	[Fact]
	public void BlockLightIsTheHighNibbleAndSkyLightTheLow()
	{
		var data = new BlockData(BlockSet.DIRT_ID, 0, 15, 1);
		Assert.Equal(31, data.Light);          // FlatTerrainGenerator's "Light = 31": sky 15, block 1
		data.BlockLight = 14;
		Assert.Equal(15, data.SkyLight);
		Assert.Equal(0xEF, data.Light);
	}
}
