/*
 * Keeps the single local player in step with the world. Each enabled frame it registers itself in
 * its chunk if needed, then copies the transform and main-camera rotation into cached fields
 * before the base update runs. Positions arrive as integer map coordinates or Unity vectors, and
 * SetPosition rebuilds the bounding box around the feet. Facing is read from the cached head
 * rotation, and respawn points come from a height-map and biome search. The player starts disabled
 * and is activated by RestorePlayerPosition.
 */
using System;
using System.Collections;

using UnityEngine;

using Object = UnityEngine.Object;

public class Player : PlayerEntity
{
    private string _playerName;
    private bool _loggedIn;

    private short _skin;
    public const float MaxFallSpeed = 20;

    public const float MaxWalkSpeed = 4.65F;

    public const float MaxFlySpeed = 4.65F;

    private MultiplayerCamera _camera;

    /// <summary>
    /// Assigned by the first Player to wake and cleared in OnDestroy; a second Player throws in
    /// AwakeInternal.
    /// </summary>
    public static Player Instance { get; private set; }

    private Vector3 _lastSentPosition;
    private float _lastSentRotationY;

    public override string Id
    {
        get { return "Player"; }
    }

    public event Action CurrentInventoryItemChanged;

    protected override void AwakeInternal()
    {
        Enabled = false;
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            throw new InvalidOperationException("Duplicate Player");
        }
        StartCoroutine(PlayStepsSound());
        base.AwakeInternal();
    }

    private Quaternion _rotation;

    /// <summary>
    /// Head and Camera both resolve to the main camera, so Look and Rotation turn whatever camera
    /// is currently main.
    /// </summary>
    public Transform Head
    {
        get { return Camera.main.transform; }
    }

    public Camera Camera
    {
        get { return Camera.main; }
    }

    protected override void UpdateInternal()
    {
        if (!Enabled)
        {
            return;
        }

        // The chunk is looked up lazily from the integer position, and Contains keeps the player
        // from being added twice.
        if (Chunk == null)
        {
            Chunk = Map.GetChunk(global::Chunk.ToChunkPosition(Position3i));
            if (!Chunk.Entities.Contains(this))
            {
                Chunk.AddEntity(this);
            }
        }

        if (Head != null)
        {
            _threadSafePosition = transform.position;
            _threadSafeRotation = Head.rotation;
            _rotation = Head.localRotation;
        }

        base.UpdateInternal();
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public new PlayerModel Model
    {
        get { return (PlayerModel)base.Model; }
    }

    public void Look(Quaternion rotation)
    {
        Head.localRotation = rotation;
    }

    public void SetPosition(Vector3i position)
    {
        var chunk = Map.GetChunk(global::Chunk.ToChunkPosition(position));
        SetPosition(chunk, Vector3i.Map2UnityPosition(position));
    }

    public void SetPosition(Vector3 position)
    {
        var chunk = Map.GetChunk(global::Chunk.ToChunkPosition((Vector3i)position));
        SetPosition(chunk, position);
    }

    /// <summary>
    /// Position and NextPosition both take worldPos, and the box spans HalfWidth either side in x
    /// and z and Height upward from the feet. Example: with HalfWidth 0.3 and Height 1.8, (10, 64,
    /// 5) gives (9.7, 64, 4.7) to (10.3, 65.8, 5.3).
    /// </summary>
    public override void SetPosition(Chunk chunk, Vector3 worldPos)
    {
        NextPosition = worldPos;
        Position = worldPos;
        BoundingBox.SetBounds(
        worldPos.x - HalfWidth, worldPos.y, worldPos.z - HalfWidth,
        worldPos.x + HalfWidth, worldPos.y + Height, worldPos.z + HalfWidth);
    }
    
    public override void DamageEntity(int damage, Entity source = null)
    {
        if (Game.IsAttackOnPlayerDisabled)
        {
            return;
        }

        base.DamageEntity(damage, source);
    }

    public void SetPlayerName(string playerName)
    {
        this._playerName = playerName;
    }

    public string GetPlayerName()
    {
        return _playerName;
    }

    public bool LoggedIn()
    {
        return _loggedIn;
    }

    public void SetLoggedIn(bool @in)
    {
        this._loggedIn = @in;
    }

    public void SetSkin(short type)
    {
        this._skin = type;
    }

    public short GetSkin()
    {
        return _skin;
    }

    public void SetCamera(MultiplayerCamera mpCamera)
    {
        this._camera = mpCamera;
    }

    public MultiplayerCamera GetCamera()
    {
        return _camera;
    }

    /// <summary>
    /// The position in the saved world's frame (x mirrored, block centres at .5) and the yaw in
    /// degrees in that frame; true when either changed since the last call.
    /// </summary>
    public bool GetCurrentPositionAndRotation(out Vector3 position, out float rotation)
    {
        var enginePosition = transform.position;
        // Example: engine position (2.3, 70, 4.1) with yaw 90 becomes (-1.8, 70, 4.6) and 270. The
        // values are stored even when unchanged, so a second call with no movement returns false.
        position = new Vector3(0.5f - enginePosition.x, enginePosition.y, enginePosition.z + 0.5f);
        rotation = 360f - Rotation.eulerAngles.y;
        var changed = position != _lastSentPosition || !Mathf.Approximately(rotation, _lastSentRotationY);
        _lastSentPosition = position;
        _lastSentRotationY = rotation;
        return changed;
    }

    private float GetCurrentRotation()
    {
        // Yaw in radians, wrapped at 6.28 and rounded to two places. Example: 100 degrees is about
        // 1.745 radians, which rounds to 1.75.
        var r = (float)Math.Round(Rotation.eulerAngles.y * (Mathf.PI / 180f) % 6.28, 2);
        return r;
    }

    public CardinalDirections GetPlayerDirection()
    {
        var rotation = GetCurrentRotation();

        // Each direction covers a quarter turn centred on its axis. Below 0.785 or from 5.495 up
        // is North, then East, South and West follow in steps of about 1.57. Example: 1.75 falls
        // in East.
        if (rotation < 0.785f)
        {
            return CardinalDirections.North;
        }
        else if (rotation < 2.355f)
        {
            return CardinalDirections.East;
        }
        else if (rotation < 3.925f)
        {
            return CardinalDirections.South;
        }
        else if (rotation < 5.495f)
        {
            return CardinalDirections.West;
        }
        else
        {
            return CardinalDirections.North;
        }
    }

    public Vector2i FaceDirection
    {
        get
        {
            var rotation = Rotation.eulerAngles.y;


            // Strict comparisons send exact boundaries such as 45 or 135 degrees, along with
            // everything outside the three ranges, to Forward. Example: 100 degrees gives Left.
            if (rotation > 45 && rotation < 135)
            {
                return Vector2i.Left;
            }

            if (rotation > 135 && rotation < 225)
            {
                return Vector2i.Back;
            }

            if (rotation > 225 && rotation < 315)
            {
                return Vector2i.Right;
            }

            return Vector2i.Forward;
        }
    }

    public Quaternion Rotation
    {
        get
        {
            return _rotation;
        }
        set
        {
            Head.localRotation = value;
            _rotation = value;
        }
    }

    private void OnCurrentInventoryItemChanged()
    {
        if (CurrentInventoryItemChanged != null)
        {
            CurrentInventoryItemChanged();
        }
    }

    public void SetCurrentItem(ItemStack itemStack)
    {
        Vector3i worldPos = Vector3i.Unity2MapPosition(Position);
        byte blockLightLevel = LightComputer.GetAlphaBlockLightLevel(worldPos);
        // A reading of 0xFF is replaced with 0x0F before the model receives it.
        if (blockLightLevel == 0xFF)
        {
            blockLightLevel = 0x0F;
        }

        Model.SetItem(itemStack, blockLightLevel);

        // The model is updated before the inventory, and listeners are notified last so they see
        // the new current item.
        Inventory.CurrentItem = itemStack;
        OnCurrentInventoryItemChanged();
    }

    public void SetCurrentItem(int currentItem)
    {
        // Any index outside the hot bar, such as -1 or its length, clears the held item instead of
        // throwing.
        if (currentItem < 0 || currentItem >= Inventory.HotBar.Length)
        {
            SetCurrentItem(null);
        }
        else
        {
            SetCurrentItem(Inventory.HotBar[currentItem]);
        }
    }

    public void RestorePlayerPosition(Vector3i newPosition)
    {
        SetPosition(newPosition);
        // Resets movement, health and all food values before enabling, since AwakeInternal leaves
        // the player disabled.
        SetStrafingAndForward(0f, 0f);
        Health = MaxHealth;
        FoodLevel = 20;
        FoodSaturationLevel = 5.0F;
        FoodExhaustionLevel = 0.0F;
        FoodTickTimer = 0;
        Enabled = true;
    }

    public void AttackTarget(Entity target)
    {
        // Hits are ignored until IsAttackTimeout allows one; each landed hit adds exhaustion and
        // sets CurrentAttackTicks to 20.
        if (!IsAttackTimeout())
        {
            return;
        }

        var damage = Inventory.GetDamageVsEntity(target);

        target.DamageEntity(damage, this);
        FoodExhaustionLevel += AtackEnemyExhaustion;

        CurrentAttackTicks = 20;
    }
    #region Sound
    private IEnumerator PlayStepsSound()
    {
        // Runs for the object's whole life. A step sound for the block below plays only when the
        // player is grounded, under gravity and moving faster than 0.1 units. The wait between
        // checks reuses the AtackEnemyExhaustion value in seconds.
        while (true)
        {
            if (IsGrounded && Motion.sqrMagnitude > 0.01 && IsGravity)
            {
                Block curBlock = Map.GetBlock(Position3i + Vector3i.Down);

                if (curBlock != null)
                {
                    Audio.PlayStep(curBlock.Id);
                }
            }

            yield return  new WaitForSeconds(AtackEnemyExhaustion);
        }
    }

    #endregion

    #region Find empty block

    public Vector3i GetRespawnPosition(Vector3i position)
    {
        // A negative bed y selects the random nearby search; otherwise the position is only nudged
        // off a blocked spot.
        return FindEmptyRespawnBlock(position, SpawnBedPosition.y < 0);
    }

    private Vector3i FindEmptyRespawnBlock(Vector3i newPosition, bool isWorldPosition)
    {
        bool break_ = false;
        Vector3i oldPosition = newPosition;
        // Allows four attempts, because the counter is checked before each decrement. On the
        // fourth pass (counter 0), the random column's height-map value is taken even if no free
        // spot was found.
        int tryCounter = 3;
        
        if (isWorldPosition)
        {
            while (!break_)
            {
                // Random.Range on ints excludes the upper bound, so offsets lie in -10..9 on x and
                // z.
                int randomX = UnityEngine.Random.Range(-10, 10);
                int randomZ = UnityEngine.Random.Range(-10, 10);
                newPosition.Set(oldPosition.x + randomX, oldPosition.y, oldPosition.z + randomZ);

                Vector2i chunkPositionXZ = global::Chunk.ToChunkPosition(newPosition.x, newPosition.z);
                Chunk chunk = Map.GetChunk(chunkPositionXZ);
                Vector3i localPosition = global::Chunk.ToLocalPosition(newPosition.x, newPosition.y, newPosition.z);

                int yPos = CalculateYPos(newPosition);
                if (yPos == 0)
                {
                    // If the random column fails, each neighbour in Vector2i.Directions is tried
                    // and the first with a free spot supplies its y; x and z stay at the random
                    // column.
                    for (int i = 0; i < Vector2i.Directions.Length; i++)
                    {
                        yPos = CalculateYPos(newPosition + (Vector3i)Vector2i.Directions[i]);
                        if (yPos > 0)
                        {
                            break;
                        }
                    }
                }

                if (yPos > 0)
                {
                    break_ = true;
                }

                if (tryCounter == 0)
                {
                    yPos = chunk.HeightMap[localPosition.x][localPosition.z];
                    break_ = true;
                }

                tryCounter--;
                newPosition.y = yPos;
            }
        }
        else
        {
            Vector2i chunkPositionXZ = global::Chunk.ToChunkPosition(newPosition.x, newPosition.z);
            Chunk chunk = Map.GetChunk(chunkPositionXZ);
            Vector3i localPosition = global::Chunk.ToLocalPosition(newPosition.x, newPosition.y, newPosition.z);
            Vector3i correction = new Vector3i();
            // Only when the block above the feet is an obstacle is the position shifted one step
            // toward the first neighbour with a free spot. The y value is kept, and if no
            // neighbour qualifies, nothing moves.
            if (chunk.GetBlock(localPosition.x, localPosition.y + 1, localPosition.z).IsObstacle)
            {
                for (int i = 0; i < Vector2i.Directions.Length; i++)
                {
                    int yPos = CalculateYPos(newPosition + (Vector3i)Vector2i.Directions[i]);
                    if (yPos > 0)
                    {
                        correction = (Vector3i)Vector2i.Directions[i];
                        break;
                    }
                }
            }

            newPosition += correction;
        }

        return newPosition;
    }

    private int CalculateYPos(Vector3i startPosition)
    {
        Vector2i chunkPositionXZ = global::Chunk.ToChunkPosition(startPosition);
        Chunk chunk = Map.GetChunk(chunkPositionXZ);
        Vector3i localPosition = global::Chunk.ToLocalPosition(startPosition);

        // Walks down from the height-map top until the block beneath yPos is the biome's top
        // block, then requires yPos and the block above it to be free. Example: height 70 with the
        // top block at 67 stops at 68; 0 means no spot.
        int yPos = chunk.HeightMap[localPosition.x][localPosition.z];
        while (yPos > 0
               && BiomeGenBase.BiomeList[chunk.Biomes[localPosition.x][localPosition.z]].TopBlock !=
               chunk.GetBlock(localPosition.x, yPos - 1, localPosition.z).Block)
        {
            yPos--;
        }

        if (yPos > 0)
        {
            BlockData b = chunk.GetBlock(localPosition.x, yPos, localPosition.z);
            if (!b.IsObstacle && !chunk.GetBlock(localPosition.x, yPos+1, localPosition.z).IsObstacle)
            {
                return yPos;
            }
        }

        return 0;
    }

    #endregion

    public override void SetStrafingAndForward(float strafing, float forward)
    {
        // Movement below 0.001 on both axes counts as standing still; the walk animation is
        // switched only when its state actually changes.
        if (Mathf.Abs(strafing) < 0.001f && Mathf.Abs(forward) < 0.001f)
        {
            if (Model.ItemGo.IsWalk)
            {
                Model.ItemGo.WalkAnimation(false);
            }
        }
        else
        {
            if (!Model.ItemGo.IsWalk)
            {
                Model.ItemGo.WalkAnimation(true);
            }
        }

        base.SetStrafingAndForward(strafing, forward);
    }

    public static float MaxWalkSpeedMultiplier
    {
        get { return 1f; }
    }
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;

        var intPos = Position3i;
        // Blue marks the integer cell with x negated, black marks the bounding box, and cyan shows
        // the motion arrow, with MaxFallSpeed passed to the arrow helper.
        Gizmos.DrawWireCube(new Vector3(-intPos.x, (Position3i.y) + 0.5f, Position3i.z), new Vector3(1, 2, 1));

        Gizmos.color = Color.black;
        Gizmos.DrawWireCube(BoundingBox.Center, new Vector3(Width, Height, Width));

        if (Motion != Vector3.zero)
        {
            Assets.Scripts.Tools.DrawArrow.ForGizmo(transform.position, Motion, Color.cyan, 0.25f, MaxFallSpeed);
        }
    }

    #region UI Actions

    public void CrouchReleased()
    {
        IsSneaking = false;
    }
    public void Crouch()
    {
        IsSneaking = true;
    }

    protected override void StopAnimations()
    {
        Model.ItemGo.StopAllAnimations();
    }

    public void JumpReleased()
    {
        IsJumping = false;
    }

    public void MoveDownReleased()
    {
        IsMoveDown = false;
    }
    #endregion UI
}
