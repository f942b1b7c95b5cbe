/*
 * Represents one 16×16×16 section of a Chunk and drives its mesh lifecycle. Callers mark it with
 * SetDirty, SetPriorityDirty or SetLightDirty. OnUnityUpdate, subscribed to ScriptHost's update
 * event, turns the pending flag into a background ChunkletBuilder task, and OnChunkletBuilded
 * applies the result to a ChunkletGO on the main thread. IsBuilding is the shared state that stops
 * a second build from being queued before the mesh is applied. Enable, Disable and Dispose handle
 * activity near the player and release of the mesh object, while static helpers convert between
 * world, chunklet and local coordinates with shifts and masks.
 */
using System;
using Assets.Scripts.Tools;
using ProtoBuf;
using UnityEngine;

public abstract class Chunklet
{
	/// <summary>
	/// A higher urgency gets a higher-priority build task; LightDirty passes an extra true flag to
	/// the builder and runs only while the mesh object is active.
	/// </summary>
	public enum DirtyStatus
	{
		None = 0,
		PriorityDirty = 1,
		Dirty =2,
		LightDirty = 3
	}

	/// <summary>
	/// Each size equals 1 shifted left by its bit count, and the shifts and 15 masks below depend
	/// on these staying in step.
	/// </summary>
	public const byte SIZE_X_BITS = 4;
	public const byte SIZE_Y_BITS = 4;
	public const byte SIZE_Z_BITS = 4;
	
	public const byte SIZE_X = 16;
	public const byte SIZE_Y = 16;
	public const byte SIZE_Z = 16;
	public const int BLOCKS_COUNT = SIZE_X * SIZE_Y * SIZE_Z;

	public static Map Map;

	protected ChunkletGO ChunkletGo;

	/// <summary>
	/// Stubs never subscribe to updates, so their dirty flags never start a build; the lock pairs
	/// with the one in Dispose so subscribing and unsubscribing don't interleave.
	/// </summary>
	protected Chunklet(Vector3i position, Chunk chunk)
	{
		SolidBlocksCount = 0;
		EmptyBlocksCount = BLOCKS_COUNT;
		Position = position;
		Chunk = chunk;
		Dirty = DirtyStatus.None;

		if (!(this is ChunkletStub))
		{
			lock (ScriptHost.Instance)
				ScriptHost.Instance.OnUpdate += OnUnityUpdate;
		}
	}

	public Vector3i Position { get; protected set; }
	public int SolidBlocksCount { get; set; }
	public int EmptyBlocksCount { get; set; }
	public bool IsEmpty { get { return EmptyBlocksCount == BLOCKS_COUNT; } }
	private static readonly Vector3i MaxPositionVector = new Vector3i(SIZE_X - 1, SIZE_Y - 1, SIZE_Z - 1);
	public bool IsMeshEmpty
	{
		get
		{
			// ReferenceEquals tests only the reference, bypassing any == overload ChunkletGO may
			// have, and having no mesh object counts as an empty mesh.
			return ReferenceEquals(ChunkletGo, null) || ChunkletGo.IsEmpty;
		}
	}

	public bool IsHidden { get; private set; }
	public bool IsDisabled { get; private set;}

	/// <summary>
	/// Когда внешний код приказывает перестроить ChunkletGO, он устанавливает Dirty-флаг
	/// и обработка происходит в ближайший Update()-цикл.
	/// </summary>
	private DirtyStatus Dirty { get; set; }
	public bool NearPlayer { get; set; }
	public Chunk Chunk { get; private set; }

	private bool _isDisposed;

	private void OnUnityUpdate()
	{
		if (_isDisposed) throw new InvalidOperationException("ChunkletGO " + Position + " was disposed");
		// Если чанк уже на построении - то все что пришло во время построения - отбрасываем.
		if (IsBuilding || Dirty == DirtyStatus.None) 
			return;

		switch (Dirty)
		{
			case DirtyStatus.PriorityDirty:
				IsBuilding = true;
				ThreadProcessor.AddTask(() => ChunkletBuilder.Build(this, OnChunkletBuilded), ThreadProcessor.Priority.High);
				break;
			case DirtyStatus.Dirty:
				IsBuilding = true;
				ThreadProcessor.AddTask(() => ChunkletBuilder.Build(this, OnChunkletBuilded), ThreadProcessor.Priority.Normal);
				break;
			case DirtyStatus.LightDirty:
				if (ChunkletGo != null && ChunkletGo.IsActive)
				{
					IsBuilding = true;
					ThreadProcessor.AddTask(() => ChunkletBuilder.Build(this, OnChunkletBuilded, true), ThreadProcessor.Priority.Normal);
				}
				break;
			default:
				break;
		}
		// Cleared in every case, so a LightDirty request dropped for a missing or inactive mesh
		// object is not retried.
		Dirty = DirtyStatus.None;
	}

	private void OnChunkletBuilded(MeshData meshData)
	{
		if (meshData == null) throw new ArgumentNullException("meshData");
		// This touches the ChunkletGO, so it runs on the main thread; a callback arriving from a
		// worker thread is queued with MainThread priority instead.
		Action mainAction = () =>
		{
			// A chunklet disposed or moved away from the player during the build discards the
			// result here.
			if (_isDisposed || !NearPlayer) return;
			if (ChunkletGo == null)
				ChunkletGo = ChunkletGO.Create(Position, Map, this);
			if (!ChunkletGo.gameObject.activeSelf)
				ChunkletGo.gameObject.SetActive(true);

			ChunkletGo.SetMesh(meshData);

           		MeshData.Dispose(meshData);
			// Hidden means blocks exist but the build produced no geometry.
			IsHidden = !IsEmpty && IsMeshEmpty;
			IsBuilding = false;
		};
		if (ThreadProcessor.IsMainThread)
			mainAction();
		else
			ThreadProcessor.AddTask(mainAction, ThreadProcessor.Priority.MainThread);
	}

	public bool IsBuilding { get; private set; }

	public virtual bool IsSolid { get { return SolidBlocksCount == BLOCKS_COUNT; } }

	public virtual bool IsSurroundedBySolids
	{
		get
		{
			for (int i = 0, len = Vector3i.Directions.Length; i < len; i++)
			{
				var neighborPos = Position + Vector3i.Directions[i];
				// A neighbour with no loaded data counts as solid, so only a loaded, non-solid
				// neighbour makes this false.
				if (Map.GetChunkletData(neighborPos) != null && !Map.GetChunkletData(neighborPos).IsSolid)
				{
					return false;
				}
			}
			return true;
		}
	}

	public bool IsVisible { get { return !IsEmpty && !IsSurroundedBySolids && !IsHidden; } }

	[Obsolete("Slower than Chunk.GetBlock()")]
	public virtual BlockData GetBlock(Vector3i pos) { return GetBlock(pos.x, pos.y, pos.z); }

	[Obsolete("Slower than Chunk.GetBlock()")]
	public virtual BlockData GetBlock(int x, int y, int z)
	{
		// Only y is offset, by this chunklet's height within the chunk: local y 3 in the chunklet
		// at Position.y 2 reads chunk y 35.
		return Chunk.GetBlock(x, (Position.y << SIZE_Y_BITS) + y, z);
	}

	public Bounds3i Bounds { get { return ToChunkletBounds(Position); } }

	/// <summary>
	/// Ставит чанку низкий приоритет для rebuild'а
	/// </summary>
	public void SetDirty()
	{
		if (_isDisposed) throw new InvalidOperationException("ChunkletGO " + Position + " was disposed");
		// A normal request never downgrades a pending priority one.
		if (!NearPlayer || Dirty == DirtyStatus.PriorityDirty) return;

		Dirty = DirtyStatus.Dirty;
		IsHidden = false;
	}

	public void SetPriorityDirty()
	{
		if (_isDisposed) throw new InvalidOperationException("ChunkletGO " + Position + " was disposed");
		if (!NearPlayer) return;

		Dirty = DirtyStatus.PriorityDirty;
		IsHidden = false;
	}

	public void SetLightDirty()
	{
		if (_isDisposed) throw new InvalidOperationException("ChunkletGO " + Position + " was disposed");
		// A light-only request is set only when nothing else is pending, so it never replaces a
		// full rebuild.
		if (!ReferenceEquals(ChunkletGo, null) && ChunkletGo.IsActive && Dirty == DirtyStatus.None && NearPlayer)
		{
			Dirty = DirtyStatus.LightDirty;
		}
	}

	public void BuildSync(CardinalDirections side= CardinalDirections.None)
	{
		if (_isDisposed) throw new InvalidOperationException("ChunkletGO " + Position + " was disposed");
		if(side == CardinalDirections.None)
		{
			IsBuilding = true;
			ChunkletBuilder.Build(this, OnChunkletBuilded);
		}
	}

	public void Dispose()
	{
		// Repeated calls are ignored, and afterwards the Set*Dirty, BuildSync and Disable calls
		// throw.
		if (_isDisposed) return;
		lock (ScriptHost.Instance)
			ScriptHost.Instance.OnUpdate -= OnUnityUpdate;
		_isDisposed = true;
		if (!ReferenceEquals(ChunkletGo, null))
		{
			ChunkletGo.Destroy();
			ChunkletGo = null;
		}
	}

	public void Enable()
	{
		NearPlayer = true;
		EnableEntities(true);
		IsDisabled = false;
	}

	public void Disable()
	{
		if (_isDisposed) throw new InvalidOperationException("ChunkletGO " + Position + " was disposed");
		IsDisabled = true;
		IsBuilding = false;
		IsHidden = false;
		if (!ReferenceEquals(ChunkletGo, null))
			ChunkletGo.Disable();
		EnableEntities(false);
	}

	public void EnableEntities(bool enable)
	{
		// Entities are stored per chunk, so only those whose map position falls inside this
		// chunklet are switched.
		for (int i = 0; i < Chunk.Entities.Count; i++)
		{
			var entity = Chunk.Entities[i];
			var entityPos = Vector3i.Unity2MapPosition(entity.SafePosition);
			if (ToChunkletPosition(entityPos) == Position)
			{	if (enable) 
					entity.Enable();
				else 
					entity.Disable();
			}
		}
	}

    #region Functions

    public static bool IsCorrectLocalPosition(Vector3i local)
    {
        return IsCorrectLocalPosition(local.x, local.y, local.z);
    }

    public static bool IsCorrectLocalPosition(int x, int y, int z)
    {
        // Masking with 15 leaves a value unchanged only when it is in 0..15, so negatives and 16
        // fail.
        return ((x & 15) == x) && ((y & 15) == y) && ((z & 15) == z);
    }

    public static Vector3i ToChunkletPosition(Vector3i point)
    {
        return ToChunkletPosition(point.x, point.y, point.z);
    }

    public static Vector3i ToChunkletPosition(int pointX, int pointY, int pointZ)
    {
        // The arithmetic shift floors negatives: point (35, -1, 16) gives chunklet (2, -1, 1).
        int cpx = pointX >> SIZE_X_BITS;
        int cpy = pointY >> SIZE_Y_BITS;
        int cpz = pointZ >> SIZE_Z_BITS;
        return new Vector3i(cpx, cpy, cpz);
    }

    public static Vector3i ToLocalPosition(Vector3i point)
    {
        return ToLocalPosition(point.x, point.y, point.z);
    }

    public static Vector3i ToLocalPosition(int pointX, int pointY, int pointZ)
    {
        // The mask wraps negatives into range: -1 gives local 15, matching the floored chunklet
        // from ToChunkletPosition.
        int lpx = pointX & (SIZE_X - 1);
        int lpy = pointY & (SIZE_Y - 1);
        int lpz = pointZ & (SIZE_Z - 1);
        return new Vector3i(lpx, lpy, lpz);
    }

    public static Vector3i ToWorldPosition(Vector3i chunkletPosition, Vector3i localPosition)
    {
        // This is the inverse of the two conversions above: chunklet (2, -1, 1) with local (3, 15,
        // 0) gives (35, -1, 16).
        chunkletPosition.x = (chunkletPosition.x << SIZE_X_BITS) + localPosition.x;
        chunkletPosition.y = (chunkletPosition.y << SIZE_Y_BITS) + localPosition.y;
        chunkletPosition.z = (chunkletPosition.z << SIZE_Z_BITS) + localPosition.z;
        return chunkletPosition;
    }

    public static Bounds3i ToChunkletBounds(Vector3i chunkletPosition)
    {
        // Both corners are inclusive, so chunklet (1, 0, 0) spans x 16..31.
        return new Bounds3i(ToWorldPosition(chunkletPosition, Vector3i.Zero), ToWorldPosition(chunkletPosition, MaxPositionVector));
    }

    #endregion
}
