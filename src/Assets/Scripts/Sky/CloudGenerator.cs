/*
 * Builds a flat cloud layer. GenerateCloud fills a size-by-size grid of 0/1 cells, indexed [x][z],
 * from Perlin noise at a random offset, weakening the noise toward the centre. RenderCloud turns
 * every non-zero cell into one quad of a MeshData.
 */
using UnityEngine;


namespace Assets.Scripts.Sky
{
	public class CloudGenerator
	{
		private static readonly Vector3[] CloudCellVertices = 
			{
				new Vector3(-0.5f, -0.5f, -0.5f), 
				new Vector3(-0.5f, -0.5f, 0.5f), 
				new Vector3(0.5f, -0.5f, 0.5f), 
				new Vector3(0.5f, -0.5f, -0.5f)
			};

		public byte[][] GenerateCloud(int size, float density)
		{
			var cloud = new byte[size][];
			int seed = Random.Range(-10000, 10000);
			var center = new Vector2i(size / 2, size / 2);
			float maxDistance = size / 2 * (size / 2);
			for (int i = 0; i < size; i++)
			{
				cloud[i] = new byte[size];
				int x = i + seed;
				for (int j = 0; j < size; j++)
				{
					int z = j + seed;
					float perlin = PerlinSimplexNoise.noise(x/5f, z/5f);
					// The noise is scaled by twice the squared distance over maxDistance. At the
					// centre it becomes 0 and passes any positive density. At a corner of a size
					// 10 grid the factor is 4 (50/25*2), so the value usually clamps to 1 and
					// fails.
					perlin = perlin * (Vector2i.DistanceSquared(center, new Vector2i(i, j)) / maxDistance) * 2;
					perlin = Mathf.Clamp01(perlin);
					if (perlin < density)
					{
						cloud[i][j] = 1;
					}
				}
			}

			return cloud;
		}

		public MeshData RenderCloud(byte[][] cloud)
		{
			var meshData = MeshData.Create();
			var indices = meshData.GetIndices(0);

			for (int x = 0; x < cloud.GetLength(0); x++)
			{
				for (int z = 0; z < cloud[x].Length; z++)
				{
					if (cloud[x][z] != 0)
					{
						// The base index is read before the four vertices are appended, so this
						// call must stay first.
						BuildUtils.AddFaceIndices(meshData.vertices.Count, indices);
						BuildUtils.AddVertices(meshData.vertices, CloudCellVertices, new Vector3(x, 0f, z));
					}
				}
			}
			return meshData;
		}
	}
}
