/*
 * Base MonoBehaviour for world entities that move through a voxel map inside an axis-aligned
 * bounding box. Unity's Awake, Start, Update, LateUpdate and OnDestroy messages are forwarded to
 * virtual Internal hooks, and AwakeInternal subscribes OnTickUpdate to the TimeController tick,
 * which runs OnEntityUpdate while Enabled. MoveEntity clips a requested displacement against map
 * collision boxes and writes the result to NextPosition. Each frame UpdateInternal moves the
 * transform part of the way toward NextPosition, and the Position setter keeps chunk membership in
 * step. Position and model rotation are copied each Update into fields that other threads read
 * through SafePosition and SafeRotation.
 */
using System;
using Assets.Scripts.Map;
using Assets.Scripts.Tools;
using UnityEngine;

/// <summary>
///     Base entity class
/// </summary>
public abstract class Entity : MonoBehaviour, IEquatable<Entity>, IThreadSafeEntity
{
    /// <summary>
    /// Shared by every entity. UpdateInternal stops after its chunk check while this is null, but
    /// the movement, collision and liquid methods dereference it directly.
    /// </summary>
    public static Map Map;
    /// <summary>
    /// Copy of Position taken at the start of each Update and in SetPosition, so other threads can
    /// read SafePosition without touching the Transform.
    /// </summary>
    protected Vector3 _threadSafePosition;
    /// <summary>
    /// Copy of the model's rotation, refreshed alongside the position copy; MoveFlying reads it to
    /// orient movement.
    /// </summary>
    protected Quaternion _threadSafeRotation;
    private ModelBase _model;
    /// <summary>
    /// World-space collision box with its min y at the feet, centred horizontally on the position.
    /// AwakeInternal sizes it, SetSize resizes it, and MoveEntity moves it and derives NextPosition
    /// from it.
    /// </summary>
    public AABB BoundingBox = AABB.NewBoundingBox(0f, 0f, 0f, 0f, 0f, 0f);
    private bool _isDisposed;
    /// <summary>
    /// Velocity built up by AddVelocity, MoveFlying and PushOutOfBlocks; MoveEntity zeroes each
    /// axis that a collision clipped.
    /// </summary>
    public Vector3 Motion = new Vector3();

    /// <summary>
    /// Target position produced by the last MoveEntity call; UpdateInternal interpolates the
    /// transform toward it.
    /// </summary>
    public Vector3 NextPosition = new Vector3();

    public abstract string Id { get; }

    protected Entity()
    {
        
    }

    #region Unity messages

    public Vector3 SafePosition
    {
        get { return _threadSafePosition; }
    }

    public Quaternion SafeRotation
    {
        get { return _threadSafeRotation; }
    }

    private void Awake()
    {
        AwakeInternal();
    }

    private void Start()
    {
        StartInternal();
    }

    private void Update()
    {
        // The copies are taken before subclass update logic runs, so they hold this frame's
        // starting state.
        _threadSafePosition = Position;
        _threadSafeRotation = Model.transform.rotation;

        UpdateInternal();
    }

    private void LateUpdate()
    {
        LateUpdateInternal();
    }

    private void OnDestroy()
    {
        DestroyInternal();
    }

    private void OnDrawGizmos()
    {
        // entity
        Gizmos.color = Color.blue;
        // Draws a 1x2x1 cube at the integer map position, with x negated back into Unity space,
        // and then the bounding box in black.
        var position = Position3i;
        Gizmos.DrawWireCube(new Vector3(-position.x, Position3i.y + 0.5f, position.z), new Vector3(1.0f, 2.0f, 1.0f));

        // bounding box
        Gizmos.color = Color.black;
        Gizmos.DrawWireCube(BoundingBox.Center, new Vector3(Width, Height, Width));
    }

    protected virtual void LateUpdateInternal()
    {
    }

    /// <summary>
    /// Removes the tick subscription added in AwakeInternal; the null check covers the case where
    /// no TimeController instance exists.
    /// </summary>
    protected virtual void DestroyInternal()
    {
        if (TimeController.Instance != null)
            TimeController.Instance.Tick -= OnTickUpdate;
    }

    #endregion Unity messages

    public virtual int MetaData { get; set; }
    public virtual bool IsGrounded { get; private set; }
    public virtual bool IsSneaking { get; set; }
    public virtual bool IsGravity { get; set; }
    protected bool IsPushingOut { get; private set; }
    public bool IsInWater { get; set; }

    protected float FallDistance { get; set; }

    public virtual bool CanBePushed { get; set; }

    protected bool NoClip { get; set; }
    public virtual bool CanBeCollidedWith { get; set; }

    public float Width { get; protected set; }
    public float Height { get; protected set; }

    
    public float StepHeight { get; set; }

    public bool IsCollidedHorizontally { get; set; }
    public bool IsCollidedVertically { get; set; }

    public virtual bool CanBeSaved { get { return true; } }

    /// <summary>
    /// How distance must be to backup entity. Negative value prevent backuping.
    /// </summary>
    public virtual int SafeDistance { get { return 3; } }

    public virtual bool Enabled { get; set; }

    #region World

    protected void SetSize(float width, float height)
    {
        // Changes apply only when a dimension differs beyond float tolerance. The min corner stays
        // fixed and the max corner is moved, so for min (0,0,0), width 0.6 and height 1.8 the max
        // becomes (0.6,1.8,0.6) and HalfWidth becomes 0.3.
        if (!Mathf.Approximately(Width, width) || !Mathf.Approximately(Height, height))
        {
            Width = width;
            Height = height;

            BoundingBox.MaxX = BoundingBox.MinX + Width;
            BoundingBox.MaxZ = BoundingBox.MinZ + Width;
            BoundingBox.MaxY = BoundingBox.MinY + Height;
            HalfWidth = Width * 0.5f;
        }
    }

    #endregion World

    #region Update methods

    private void OnTickUpdate()
    {
        // Tick handler registered in AwakeInternal; disabled entities skip their tick update.
        if(Enabled)
            OnEntityUpdate();
    }

    public virtual void OnEntityUpdate()
    {
        // The default tick update only applies water flow and updates IsInWater.
        HandleWaterMovement();
    }

    protected virtual void UpdateInternal()
    {
        // An entity must have been placed in a chunk, through SetPosition or the Position setter,
        // before its first Update, or this throws.
        if (Chunk == null)
            throw new InvalidOperationException("Entity " + name + " has not Chunk assigned!");

        if (Map == null)
            return;

        // The map cell before moving is kept so MapPositionChanged fires only when the entity
        // crosses a cell boundary.
        var location = Vector3i.Unity2MapPosition(Position);
        // Moves by the fraction ElapsedPartialTicks of the remaining gap. For example y 10, target
        // 11 and fraction 0.25 give 10.25. The assignment goes through the Position setter, which
        // also updates chunk membership.
        Position = Position + (NextPosition - Position) * TimeController.Instance.ElapsedPartialTicks;

        if (location != Vector3i.Unity2MapPosition(Position))
        {
            MapPositionChanged();
        }

       
        ProcessEntityLighting();
    }

    protected virtual void MapPositionChanged()
    {
    }

    protected virtual void ProcessEntityLighting()
    {
        // Lighting is refreshed only on every fifth frame.
        if (Time.frameCount % 5 != 0)
            return;

        var position = (Vector3i)Vector3i.Unity2MapPosition(Position);
        var lightLevel = LightComputer.GetAlphaBlockLightLevel(position);
        // A light level of 255 is skipped and leaves the model's light unchanged.
        if (lightLevel != 255)
            Model.SetLight(lightLevel);
    }

    #endregion Update methods

    public virtual void MoveEntity(float x, float y, float z)
    {
        // Without clipping, the box is offset directly and no collision, ground or motion state is
        // updated.
        if (NoClip)
        {
            BoundingBox.Offset(x, y, z);
            NextPosition.Set(
                (BoundingBox.MinX + BoundingBox.MaxX) * 0.5f,
                BoundingBox.MinY,
                (BoundingBox.MinZ + BoundingBox.MaxZ) * 0.5f
                );
            return;
        }


        // These keep the requested displacement, after any sneak trimming. They are later compared
        // with the clipped values to detect collisions and to zero Motion.
        var distributedAtX = x;
        var distributedAtY = y;
        var distributedAtZ = z;

        // Box before any movement, used to restart the step-up attempt from the original place.
        var boundingBox = BoundingBox.Copy();

        // The edge guard applies only to grounded, sneaking players.
        var isSneaking = IsGrounded && IsSneaking && (this is PlayerEntity);

        if (isSneaking)
        {
            // While the box moved by x and one unit down touches nothing, so there is no ground
            // below, x shrinks toward zero in steps of 0.05. Values within ±0.05 snap to 0. For
            // example 0.12 becomes 0.07, then 0.02, then 0, stopping as soon as ground is found.
            while (!Mathf.Approximately(x, 0f) &&
                   Map.GetCollidingBoundingBoxes(this, BoundingBox.GetOffsetBoundingBox(x, -1f, 0f)).Count == 0)
            {
                if (x < 0.05f && x >= -0.05f)
                {
                    x = 0f;
                }
                else if (x > 0f)
                {
                    x -= 0.05f;
                }
                else
                {
                    x += 0.05f;
                }

                distributedAtX = x;
            }

            while (!Mathf.Approximately(z, 0f) &&
                   Map.GetCollidingBoundingBoxes(this, BoundingBox.GetOffsetBoundingBox(0.0f, -1f, z)).Count == 0)
            {
                if (z < 0.05f && z >= -0.05f)
                {
                    z = 0f;
                }
                else if (z > 0.0f)
                {
                    z -= 0.05f;
                }
                else
                {
                    z += 0.05f;
                }

                distributedAtZ = z;
            }

            // The axes can each have ground alone while the diagonal has none, so the combined
            // move is trimmed too, both axes together.
            while (!Mathf.Approximately(x, 0f)
                   && !Mathf.Approximately(z, 0f)
                   && Map.GetCollidingBoundingBoxes(this, BoundingBox.GetOffsetBoundingBox(x, -1f, z)).Count == 0)
            {
                if (x < 0.05f && x >= -0.05f)
                {
                    x = 0.0f;
                }
                else if (x > 0.0f)
                {
                    x -= 0.05f;
                }
                else
                {
                    x += 0.05f;
                }

                if (z < 0.05f && z >= -0.05f)
                {
                    z = 0.0f;
                }
                else if (z > 0.0f)
                {
                    z -= 0.05f;
                }
                else
                {
                    z += 0.05f;
                }

                distributedAtX = x;
                distributedAtZ = z;
            }
        }

        // AddCoord stretches the box over the whole sweep, so one query returns every box the move
        // could hit.
        var expandedBoundingBox =
            BoundingBox.AddCoord(x, y, z);

        var boundingBoxes = Map.GetCollidingBoundingBoxes(this, expandedBoundingBox);


        int boundingBoxesLength;
        // Each obstacle may shorten y. Y is resolved and applied first, so the x and z clipping
        // that follows tests the box at its new height.
        for (boundingBoxesLength = 0; boundingBoxesLength < boundingBoxes.Count; boundingBoxesLength++)
        {
            y = boundingBoxes[boundingBoxesLength].CalculateYOffset(BoundingBox, y);
        }

        BoundingBox.Offset(0.0f, y, 0.0f);


        // X is clipped and applied before z, so z is tested against the box already moved along x.
        for (boundingBoxesLength = 0; boundingBoxesLength < boundingBoxes.Count; boundingBoxesLength++)
        {
            x = boundingBoxes[boundingBoxesLength].CalculateXOffset(BoundingBox, x);
        }

        BoundingBox.Offset(x, 0.0f, 0.0f);


        for (boundingBoxesLength = 0; boundingBoxesLength < boundingBoxes.Count; boundingBoxesLength++)
        {
            z = boundingBoxes[boundingBoxesLength].CalculateZOffset(BoundingBox, z);
        }

        BoundingBox.Offset(0.0f, 0.0f, z);


        // Counts as grounded if it already was, or if a downward move was just cut short.
        var onGround = IsGrounded || !Mathf.Approximately(y, distributedAtY) && distributedAtY < 0.0f;

        if (StepHeight > 0.0f)
        {
            // When grounded and a horizontal move was blocked, the move is retried from the
            // original box, raised by up to StepHeight, with the requested x and z.
            if (onGround &&
                (!Mathf.Approximately(x, distributedAtX) || !Mathf.Approximately(z, distributedAtZ)))
            {
                var originalXMoving = x;
                var originalYMoving = y;
                var originalZMoving = z;
                x = distributedAtX;
                y = StepHeight;
                z = distributedAtZ;

                // The first clipped result is kept so it can be restored if stepping gets no
                // farther.
                var offsettedBoundingBoxes = BoundingBox.Copy();

                // Rewinds the box to where it was before this call, so the step attempt starts
                // from the same place.
                BoundingBox.SetBounds(boundingBox);

                boundingBoxes = Map.GetCollidingBoundingBoxes(this, BoundingBox.AddCoord(distributedAtX, y,
                    distributedAtZ));


                for (boundingBoxesLength = 0; boundingBoxesLength < boundingBoxes.Count; boundingBoxesLength++)
                {
                    y = boundingBoxes[boundingBoxesLength].CalculateYOffset(BoundingBox, y);
                }

                BoundingBox.Offset(0.0f, y, 0.0f);


                for (boundingBoxesLength = 0; boundingBoxesLength < boundingBoxes.Count; boundingBoxesLength++)
                {
                    x = boundingBoxes[boundingBoxesLength].CalculateXOffset(BoundingBox, x);
                }

                BoundingBox.Offset(x, 0.0f, 0.0f);


                for (boundingBoxesLength = 0; boundingBoxesLength < boundingBoxes.Count; boundingBoxesLength++)
                {
                    z = boundingBoxes[boundingBoxesLength].CalculateZOffset(BoundingBox, z);
                }

                BoundingBox.Offset(0.0f, 0.0f, z);


                // Compares squared horizontal distances, and ties keep the unstepped result. For
                // example, if the first attempt was blocked to 0 and the step attempt reaches x
                // 0.2, the step result wins.
                if (originalXMoving * originalXMoving + originalZMoving * originalZMoving >=
                    x * x + z * z)
                {
                    x = originalXMoving;
                    y = originalYMoving;
                    z = originalZMoving;

                    BoundingBox.SetBounds(offsettedBoundingBoxes);
                }
            }
        }


        // NextPosition is the box's horizontal centre at its bottom face, matching how
        // AwakeInternal builds the box around Position.
        NextPosition.Set(
            (BoundingBox.MinX + BoundingBox.MaxX) * 0.5f,
            BoundingBox.MinY,
            (BoundingBox.MinZ + BoundingBox.MaxZ) * 0.5f
            );

        // Flags come from requested versus actual movement. IsGrounded is set only when a downward
        // move was stopped.
        IsCollidedHorizontally = !Mathf.Approximately(distributedAtX, x) || !Mathf.Approximately(distributedAtZ, z);
        IsCollidedVertically = !Mathf.Approximately(distributedAtY, y);
        IsGrounded = !Mathf.Approximately(distributedAtY, y) && distributedAtY < 0.0f;
        CalculateFallDistance(y, IsGrounded);

        // Each axis whose movement was clipped loses its velocity, so an entity stops rather than
        // pressing into a wall or floor.
        if (!Mathf.Approximately(x, distributedAtX))
        {
            Motion.x = 0.0f;
        }

        if (!Mathf.Approximately(y, distributedAtY))
        {
            Motion.y = 0.0f;
        }

        if (!Mathf.Approximately(z, distributedAtZ))
        {
            Motion.z = 0.0f;
        }

        // Lets every block the final box overlaps react to the entity.
        DoBlockCollisions();
    }

    public virtual void MoveFlying(float strafe, float forward, float coof)
    {
        
        // Inputs with a squared length below 0.0001 change nothing. Input of length 1 or more is
        // scaled to length coof, and shorter input becomes coof times its length. For example
        // forward 2 and coof 0.1 give forward 0.1.
        var move = strafe * strafe + forward * forward;

        if (move >= 0.0001f)
        {
            move = Mathf.Sqrt(move);

            if (move<1.0f)
            {
                move = 1.0f;
            }
            move = coof / move;
            strafe *= move;
            forward *= move;

            if (IsGravity)
            {
                // 0.017453292 converts degrees to radians. With gravity only the yaw turns the
                // input in the horizontal plane.
                var horizontal = Mathf.Sin(0.017453292f * _threadSafeRotation.eulerAngles.y);
                var vertical = Mathf.Cos(0.017453292f * _threadSafeRotation.eulerAngles.y);

                Motion.x = Motion.x + (strafe * horizontal - forward * vertical);
                Motion.z = Motion.z + (forward * horizontal + strafe * vertical);
            }
            else
            {
                // Without gravity the full rotation is applied, so movement follows pitch as well
                // as yaw.
                var direction = new Vector3(-forward, 0.0f, strafe);
                Motion = Motion + _threadSafeRotation * direction;
            }
        }
    }

    public void AddVelocity(float x, float y, float z)
    {
        Motion.x = Motion.x + x;
        Motion.y = Motion.y + y;
        Motion.z = Motion.z + z;
    }

    public void AddVelocity(Vector3 velocity)
    {
        Motion.x = Motion.x + velocity.x;
        Motion.y = Motion.y + velocity.y;
        Motion.z = Motion.z + velocity.z;
    }

    public virtual void ApplyEntityCollision(Entity entity)
    {
    }

    /// <summary>
    /// Pushes the entity toward the nearest open neighbouring cell, judged by the point's
    /// fractional offset in its cell, and returns true. It returns false if no boxes overlap and
    /// CheckAverageLength is false for the point's own cell. Direction starts at 3, so the default
    /// push is upward.
    /// </summary>
    protected bool PushOutOfBlocks(float x, float y, float z)
    {
        var roundedX = Vector3i.RoundToInt(x);
        var roundedY = Vector3i.RoundToInt(y);
        var roundedZ = Vector3i.RoundToInt(z);
        var relativeX = x - roundedX;
        var relativeY = y - roundedY;
        var relativeZ = z - roundedZ;
        // X is negated so the cell tests below use map x, which runs opposite to Unity x as
        // elsewhere in this class.
        roundedX = -roundedX;

        var boundingBoxes = Map.GetAllCollidingBoundingBoxes(BoundingBox);

        if (boundingBoxes.Count == 0 && !Map.CheckAverageLength(roundedX, roundedY, roundedZ))
        {
            return false;
        }
        var direction = 3;
        var minLength = 9999f;

        if (!Map.CheckAverageLength(roundedX - 1, roundedY, roundedZ) && relativeX < minLength)
        {
            minLength = relativeX;
            direction = 0;
        }

        if (!Map.CheckAverageLength(roundedX + 1, roundedY, roundedZ) && 1f - relativeX < minLength)
        {
            minLength = 1f - relativeX;
            direction = 1;
        }

        if (!Map.CheckAverageLength(roundedX, roundedY + 1, roundedZ) && 1f - relativeY < minLength)
        {
            minLength = 1f - relativeY;
            direction = 3;
        }

        if (!Map.CheckAverageLength(roundedX, roundedY, roundedZ - 1) && relativeZ < minLength)
        {
            minLength = relativeZ;
            direction = 4;
        }

        if (!Map.CheckAverageLength(roundedX, roundedY, roundedZ + 1) && 1f - relativeZ < minLength)
        {
            minLength = 1f - relativeZ;
            direction = 5;
        }
        // The push speed is random in the range 0.1 to 0.3.
        var randomValue = UnityEngine.Random.Range(0f, 1f) * 0.20f + 0.1f;

        if (direction == 0)
        {
            Motion.x = -randomValue;
        }

        if (direction == 1)
        {
            Motion.x = randomValue;
        }

        if (direction == 2)
        {
            Motion.y = -randomValue;
        }

        if (direction == 3)
        {
            Motion.y = randomValue;
        }

        if (direction == 4)
        {
            Motion.z = -randomValue;
        }

        if (direction == 5)
        {
            Motion.z = randomValue;
        }

        return true;
    }

    protected virtual void AwakeInternal()
    {
        // Sets defaults and requires a ModelBase under the object. The box is then built around
        // the position from HalfWidth and Height, which stay zero unless SetSize ran earlier.
        // DestroyInternal removes the tick subscription added here.
        IsGravity = true;
        Transform = transform;
        CanBePushed = false;

        if (Model == null)
            throw new InvalidOperationException("Entity must contains a model");

        StepHeight = 0.0f;
        IsSneaking = false;
        MetaData = -1;

        BoundingBox.SetBounds(Position.x - HalfWidth, Position.y, Position.z - HalfWidth, Position.x + HalfWidth,
            Position.y + Height, Position.z + HalfWidth);

        TimeController.Instance.Tick += OnTickUpdate;
    }

    /// <summary>
    ///     Unity <c>Start</c> method
    /// </summary>
    protected virtual void StartInternal()
    {
    }

    protected Transform Transform { get; private set; }

    public ModelBase Model
    {
        // Finds the first ModelBase among the children once and caches it.
        get { return _model ?? (_model = GetComponentInChildren<ModelBase>()); }
    }

    public virtual void SetPosition(Chunk chunk, Vector3 worldPos)
    {
        // Requires a chunk. Both positions are set to worldPos so there is no interpolation on the
        // first frame, and the thread-safe copies are refreshed at once.
        if (chunk == null)
        {
            throw new ArgumentNullException("chunk");
        }

        Chunk = chunk;
        chunk.AddEntity(this);

        NextPosition = worldPos;
        Position = worldPos;
        _threadSafePosition = Position;
        _threadSafeRotation = Model.transform.rotation;
    }
   

    public virtual Vector3i Position3i { get; set; }

    public virtual Vector3 Position
    {
        get { return Transform.position; }
        // Compares chunk coordinates before and after the move. On a change, or when no chunk is
        // set, the entity moves from the old chunk's list to the map chunk at the new place.
        set
        {
            
            var previousChunk = (Vector2i)global::Chunk.ToChunkPosition((Vector3i)Vector3i.Unity2MapPosition(Transform.position));
            Transform.position = value;
            var currentChunk = (Vector2i)global::Chunk.ToChunkPosition((Vector3i)Vector3i.Unity2MapPosition(Transform.position));

            if (previousChunk != currentChunk || Chunk == null)
            {
                if (Chunk != null)
                {
                    Chunk.RemoveEntity(this);
                } 

                var chunk = Map.GetChunk(currentChunk);
                chunk.AddEntity(this);
                Chunk = chunk;
            }
           

            // Position3i is taken from NextPosition, not from the value just assigned.
            Position3i = Vector3i.Unity2MapPosition(NextPosition);

            // disable entities inside disabled chunklets
            if (Map.IsChunkPresent(global::Chunk.ToChunkPosition(Position3i)) &&
                Map.GetChunkletData(Chunklet.ToChunkletPosition(Position3i)).IsDisabled)
            {
                Disable();
            }
        }
    }
    
    public Vector3 Rotation
    {
        get { return Model.transform.rotation.eulerAngles; }
        set { Model.transform.rotation = Quaternion.Euler(value); }
    }

    public Chunk Chunk { get; protected set; }


    /// <summary>
    ///     Enables entity and all dependent objects (mesh)
    /// </summary>
    public void Enable()
    {
        Enabled = true;

        // Enabled changes at once, but activating the GameObject is queued to the main thread when
        // called from another thread. The this check uses Unity's overloaded bool, which is false
        // for a destroyed object.
        Action action = () =>
           {
               if (this && gameObject != null)
               {
                   gameObject.SetActive(true);
               }
           };

        if (!ThreadProcessor.IsMainThread)
            ThreadProcessor.AddTask(action, priority: ThreadProcessor.Priority.MainThread);
        else
            action();
    }

    /// <summary>
    ///     Disable rendering entity
    /// </summary>
    public void Disable()
    {
        // Same thread handling as Enable. Setting Enabled to false also makes OnTickUpdate skip
        // the entity.
        Enabled = false;

        Action action = () =>
          {
              if (gameObject != null)
              {
                  gameObject.SetActive(false);
              }
          };

        if (!ThreadProcessor.IsMainThread)
            ThreadProcessor.AddTask(action, priority: ThreadProcessor.Priority.MainThread);
        else
            action();
    }

    /// <summary>
    ///     Destroy instance with all referenced objects
    /// </summary>
    public virtual void Dispose()
    {
        // Repeated calls do nothing. The entity leaves its chunk at once, while destroying the
        // model material and GameObject waits for the main thread.
        if (_isDisposed)
        {
            return;
        }

        _isDisposed = true;

        Chunk.RemoveEntity(this);

        Action action = () =>
            {
                if (gameObject != null)
                {
                    DestroyMaterial();
                    Destroy(gameObject);
                    Destroy(this);
                }
            };

        if (!ThreadProcessor.IsMainThread)
            ThreadProcessor.AddTask(action, priority: ThreadProcessor.Priority.MainThread);
        else
            action();
    }

    protected virtual void DestroyMaterial()
    {
        Destroy(Model.Skin);
    }

    public virtual void DamageEntity(int damage, Entity source = null)
    {
    }

    #region IEquatable

    public bool Equals(Entity other)
    {
        // Entities are equal only when they are the same instance.
        return ReferenceEquals(this, other);
    }

    #endregion IEquatable

    protected void DoBlockCollisions()
    {
        // Covers every cell the box overlaps, pulled in by 0.001 so faces that only touch are left
        // out. X is negated and min and max swapped, so x1 <= x2. For example MinY 0 and MaxY 1.8
        // give y from 0 to 1.
        var x1 = Mathf.FloorToInt(-BoundingBox.MaxX + 0.001f);
        var y1 = Mathf.FloorToInt(BoundingBox.MinY + 0.001f);
        var z1 = Mathf.FloorToInt(BoundingBox.MinZ + 0.001f);
        var x2 = Mathf.FloorToInt(-BoundingBox.MinX - 0.001f);
        var y2 = Mathf.FloorToInt(BoundingBox.MaxY - 0.001f);
        var z2 = Mathf.FloorToInt(BoundingBox.MaxZ - 0.001f);

        for (var x = x1; x <= x2; x++)
            for (var y = y1; y <= y2; y++)
                for (var z = z1; z <= z2; z++)
                {
                    // The whole scan stops at the first cell whose chunk is not loaded.
                    if (!Map.IsChunkPresent(global::Chunk.ToChunkPosition(x, z)))
                        return;

                    var block = Map.GetBlock(x, y, z);

                    if (block != null)
                        block.OnEntityCollidedWithBlock(Map, x, y, z, this);
                }
    }

    public virtual void OnCollideWithPlayer(PlayerEntity playerEntity)
    {
    }

    public bool IsOffsetPositionInLiquid(float x, float y, float z)
    {
        // Returns true only when the offset box touches no collision boxes and no liquid.
        var boundingBox = BoundingBox.GetOffsetBoundingBox(x, y, z);
        var collidingBoundingBoxes = Map.GetCollidingBoundingBoxes(this, boundingBox);
        return collidingBoundingBoxes.Count == 0 && !Map.IsAnyLiquid(boundingBox);
    }

    public bool HandleLavaMovement
    {
        get
        {
            // The box is shrunk by 0.1 horizontally and 0.4 vertically before testing for lava.
            return Map.IsMaterialInAABB(BoundingBox.Expand(-0.1f, -0.4f, -0.1f), BlockMaterial.Lava);
        }
    }

    public bool HandleWaterMovement()
    {
        // Tests a box shrunk 0.4 vertically and slightly on every axis. When the map reports water
        // acting on the entity, the fall distance resets.
        if (Map.HandleMaterialAcceleration(BoundingBox.Expand(0.0f, -0.4f, 0.0f).Contract(0.001f, 0.001f, 0.001f), BlockMaterial.Water, this))
        {
            FallDistance = 0f;
            IsInWater = true;
        }
        else
        {
            IsInWater = false;
        }

        return IsInWater;
    }

    protected virtual void CalculateFallDistance(float y, bool onGround)
    {
        // Downward movement adds up while airborne. On landing Fall receives the total once and
        // the total resets, so moves of -0.5 and -0.7 followed by landing give Fall(1.2).
        if (onGround)
        {
            if (FallDistance > 0.0f)
            {
                Fall(FallDistance);
                FallDistance = 0.0f;
            }
        }
        else if (y < 0)
        {
            FallDistance -= y;
        }
    }

    protected virtual void Fall(float fallDistance)
    {
    }

    protected float HalfWidth;

    public float CollisionBorderSize
    {
        get { return 0.1f; }
    }

    /// <summary>
    /// The distance is squared, which avoids a square root.
    /// </summary>
    public float GetDistanceSqrToEntity(Entity entity)
    {
        var x = Position.x - entity.Position.x;
        var y = Position.y - entity.Position.y;
        var z = Position.z - entity.Position.z;
        return (x * x) + (y * y) + (z * z);
    }

    public float GetDistanceSqr(float x, float y, float z)
    {
        var x1 = Position.x - x;
        var y1 = Position.y - y;
        var z1 = Position.z - z;
        return (x1 * x1) + (y1 * y1) + (z1 * z1);
    }

    public virtual float EyeHeight
    {
        get { return 0.0f; }
    }
}
