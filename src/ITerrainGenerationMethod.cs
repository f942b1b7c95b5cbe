/*
 * A terrain generator fills ChunkContent for a chunk coordinate and noise offset, and holds its
 * decorators with float probabilities.
 */
using Assets.Scripts.Map;
using System.Collections.Generic;

public interface ITerrainGenerationMethod
{
	List<ProbabilityItemF<IDecorator>> Decorations { get; set; }

	void GenerateTerrain(Vector2i chunk, int noiseBlockOffset, Assets.Scripts.Map.Map.ChunkContent chunkContent);
}
