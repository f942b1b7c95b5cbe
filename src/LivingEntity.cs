/*
 * Shared behaviour for every creature: health with change notification, sunlight and fall damage
 * in survival mode, and per-tick physics for ground, water, lava and ladders. Each tick
 * OnEntityUpdate calls OnLivingUpdate. That call counts down the jump cooldown and runs the AI
 * pipeline when AI is enabled outside multiplayer. It then turns IsJumping into upward motion,
 * moves the body from MoveForward and MoveStrafing, and finally pushes nearby entities. The AI
 * pipeline ticks the move, look and jump helpers, PathNavigate, EntitySenses and both task lists,
 * so a subclass must assign all of them before IsAiEnabled returns true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Tools;

public abstract class LivingEntity : Entity
{
    /// <summary>
    /// Number of blocks a creature may fall without damage; Fall subtracts it from the fall
    /// distance.
    /// </summary>
    private const int SafeFallingBlockCount = 3;
    public AudioClip[] IdleSounds;
    public AudioClip[] DamagedSounds;
    public AudioClip[] DieSounds;
    public ParticleSystem BreedingParticles;
    public Transform Head;
    public Quaternion _defaultHeadRotation;
    protected IAnimation _eatAnimation;
    protected List<IAnimation> _idleAnimations;
    public EntityAITasks Tasks;
    public EntityAITasks TargetTasks;
    /// <summary>
    /// Cooldown in ticks between ground jumps. It is set to 10 after each jump and reset to zero
    /// whenever IsJumping is false, so releasing jump lets the next one happen at once.
    /// </summary>
    private int _jumpTicks;
    private int _health;
    /// <summary>
    /// Tick of the last sunlight hit, used to space those hits more than 20 ticks apart.
    /// </summary>
    private long _lastSunLightDamage;

    #region Other fields and properties

    private LivingEntity _entityLivingToAttack;
    private int _revengeTimer;
    private LivingEntity _lastAttackingEntity;

    #endregion

    #region Constructors

    /// <summary>
    /// Single-element fallback, so callers picking a random idle animation always get an item even
    /// when no list was set.
    /// </summary>
    static readonly IEnumerable<IAnimation> EmptyAnimation = new IAnimation[] { new EmptyAnimation() };

    #endregion

    #region Events

    public event System.Action<int> HealthsChanged;

    #endregion

    #region Properties

    public abstract int MaxHealth {get;}

    public IAnimation EatAnimation
    {
        // A fresh empty animation is returned on each call when none is set, so callers never get
        // null.
        get { return _eatAnimation ?? new EmptyAnimation(); }
    }

    public IEnumerable<IAnimation> IdleAnimations
    {
        get
        {
            return _idleAnimations ?? EmptyAnimation;
        }
    }

    public MoveEntityHelper MoveHelper
    {
        get;
        protected set;
    }

    public JumpEntityHelper JumpHelper
    {
        get;
        protected set;
    }

    public LookEntityHelper LookHelper
    {
        get;
        protected set;
    }

    public PathNavigate PathNavigate
    {
        get;
        set;
    }
    
    protected virtual int SearchRange
    {
        get { return 16; }
    }

    #endregion

    #region Fields

    protected float MoveSpeed = 0.7f;
    public float JumpMovementFactor = 0.02f;
    public Dictionary<int, PotionEffect> ActivePotions = new Dictionary<int, PotionEffect>();
    private float _speedModifier = 1f;

    #endregion

    #region Constructors and destructors

    protected LivingEntity()
    {
        SetSize(0.6f, 1.8f);
    }
    
    #endregion

    #region Movement

    /// <summary>
    /// Gets how fast the entity is moving on the ground.
    /// </summary>
    public virtual float LandMovementFactor
    {
        get
        {
            return 0.1f;
        }
    }

    public bool IsJumping
    {
        get;
        set;
    }

    public bool IsMoveDown
    {
        get;
        set;
    }

    #endregion

    public override bool CanBePushed
    {
        get
        {
            return Health > 0;
        }
    }

    #region Collisions

    public override bool CanBeCollidedWith
    {
        get
        {
            return Health > 0;
        }
    }

    #endregion
    
    #region HealthsChanged

    protected virtual void OnHealthsChanged(int val)
    {
        if (HealthsChanged != null)
        {
            HealthsChanged(val);
        }
    }

        #endregion

        #region IsChild

    public virtual bool IsChild
    {
        get
        {
            return false;
        }
    }

    #endregion

    #region EntitySenses

    public EntitySenses EntitySenses
    {
        get;
        protected set;
    }
    #endregion

    public override bool CanBeSaved
    {
        get
        {
            return Health > 0;
        }
    }

    #region Health

    public int Health
    {
        get
        {
            return _health;
        }

        set
        {
            // Values above MaxHealth are capped, but negative values are kept, so IsDead still
            // sees damage past zero.
            if (value > MaxHealth)
            {
                value = MaxHealth;
            }
            
            if (_health == value)
            {
                return;
            }

            // Listeners are told before the field changes, so reading Health inside a handler
            // still gives the old value. Setting an unchanged value raises nothing.
            OnHealthsChanged(value);
            _health = value;

        }
    }

    #endregion

    public bool IsDead
    {
        get
        {
            return _health <= 0;
        }
    }

    public bool IsImmortal
    {
        get;
        set;
    }

    public void PlayIdleSound()
    {
        PlaySound(Audio.GetRandomSound(IdleSounds));
    }

    protected void PlaySound(AudioClip sound)
    {
        // A new clip is never started while one is playing, so sounds do not cut each other off.
        // Muted sound, a null clip or the attack-disabled game flag also skip playback.
        if (!OptionsStorage.IsSoundEnabled || sound == null || Game.IsAttackOnPlayerDisabled || GetComponent<AudioSource>().isPlaying)
        {
            return;
        }

        GetComponent<AudioSource>().clip = sound;
        GetComponent<AudioSource>().Play();
    }


    #region AI

    public virtual bool IsAiEnabled
    {
        get
        {
            return false;
        }
    }

    protected bool CanDropRareItems
    {
        get
        {
            // Rare drops are allowed only while RecentlyHit is positive.
            return RecentlyHit > 0;
        }
    }
    protected int RecentlyHit { get; set; }
   
    #endregion

    #region Unity overrided methods

    protected override void AwakeInternal()
    {
        base.AwakeInternal();
        // MaxHealth must be positive, because Health starts at it and a value of zero would make
        // IsDead true on spawn.
        if (MaxHealth <= 0)
        {
            throw new System.ArgumentException("Incorrect start health! " + MaxHealth);
        }
        Health = MaxHealth;
        Enabled = true;
        StepHeight = 1f;
    }

    protected override void LateUpdateInternal()
    {
        if (!Globals.IsSurvival)
        {
            return;
        }

        // Only creatures that opt in through IsAfraidOfSunlight burn, and only while alive and
        // under full light.
        if (!IsDead && IsAfraidOfSunlight)
        {
            if (IsUnderSunLight)
            {
                TakeSunLightDamage();
            }
        }
    }

 #endregion

    #region Damaging

    #region DamageEntity
    
    public bool IsEntityAlive
    {
        get
        {
            return !IsDead;
        }
    }

    #endregion

    private void TakeSunLightDamage()
    {
        // Damage is rate-limited. With ticks at 100, 120 and 121, hits land at 100 and 121,
        // because 120 is only 20 ticks after 100.
        if (TimeController.Instance.Ticks - _lastSunLightDamage > 20L)
        {
            _lastSunLightDamage = TimeController.Instance.Ticks;
            DamageEntity(1, null);
        }
    }

    protected bool IsUnderSunLight
    {
        get
        {
            // Only the exact light level 15 counts; any lower level spares the creature.
            return Model.GetLight() == 15;
        }
    }

    protected virtual bool IsAfraidOfSunlight
    {
        get
        {
            return false;
        }
    }

    #endregion

    #region Fall

    protected override void Fall(float fallDistance)
    {
        if (!Globals.IsSurvival)
        {
            return;
        }

        if (fallDistance <= 0f)
        {
            return;
        }

        // Damage is the distance past the three safe blocks, rounded up. A fall of 4.5 gives
        // ceil(1.5) = 2, while a fall of exactly 3 gives 0 and deals nothing.
        int damage = Mathf.CeilToInt(fallDistance - SafeFallingBlockCount);
        if (damage > 0)
        {
            DamageEntity(damage, null);
        }
    }
    
    #endregion

    #region Update

    public virtual bool IsOnLadder
    {
        get
        {
            //get mob position
            var pos = Position;

            //convert position and bounding box to Space 0:
            var blockPos = new Vector3i(
                Vector3i.RoundToInt(-pos.x),
                Vector3i.RoundToInt(BoundingBox.MinY),
                Vector3i.RoundToInt(Position.z)
                );

            // The block at the feet is looked up with x negated, the same convention
            // MoveEntityWithHeading uses for the ground block; only a ladder there counts.
            var block = Map.GetBlock(blockPos.x, blockPos.y, blockPos.z) as LadderBlock;
            if (block is LadderBlock)
            {
                return true;
            }
            return false;
        }
    }

    public override void OnEntityUpdate()
    {
        base.OnEntityUpdate();
        OnLivingUpdate();
    }

    public virtual void OnLivingUpdate()
    {
        if (!Enabled)
        {
            return;
        }

        if (_jumpTicks > 0)
        {
            --_jumpTicks;
        }

        // Tiny velocities are snapped to zero, so repeated damping never leaves a creature
        // creeping forever.
        if (Mathf.Abs(Motion.x) < 0.005f)
        {
            Motion.x = 0f;
        }

        if (Mathf.Abs(Motion.y) < 0.005f)
        {
            Motion.y = 0f;
        }

        if (Mathf.Abs(Motion.z) < 0.005f)
        {
            Motion.z = 0f;
        }

        // AI is ticked here only outside multiplayer mode.
        if (!Globals.IsMultiplayerMode && IsAiEnabled)
        {
            UpdateAiTasks();
        }

        if (IsJumping)
        {
            // In water or lava, holding jump adds a small lift every tick instead of a single
            // impulse. On land a jump needs ground contact and an expired cooldown, unless gravity
            // is off, in which case it fires every tick.
            if (!IsInWater && !HandleLavaMovement)
            {
                if (IsGrounded && _jumpTicks == 0 || !IsGravity)
                {
                    Jump();
                    _jumpTicks = 10;
                }
            }
            else
            {
                Motion.y += 0.04f;
            }
        }
        else
        {
            _jumpTicks = 0;
        }

        if (IsGravity)
        {
            IsMoveDown = false;
        }

        // Moving down applies only with gravity off, because gravity on clears the flag just
        // above. The descent speed mirrors the jump speed.
        if (IsMoveDown && !IsGravity)
        {
            Motion.y = -0.42f * Player.MaxWalkSpeedMultiplier;
        }

        // A dead creature still gets the velocity cleanup and jump handling above, but it no
        // longer tracks revenge, moves or pushes others.
        if (IsDead)
        {
            return;
        }

        // A revenge target is dropped once it dies or once the 100-tick timer started by
        // RevengeTarget runs out.
        if (_entityLivingToAttack != null)
        {
            if (!_entityLivingToAttack.IsEntityAlive)
            {
                RevengeTarget = null;
            }
            else
            {
                if (_revengeTimer > 0)
                {
                    --_revengeTimer;
                }
                else
                {
                    RevengeTarget = null;
                }
            }
        }

        // Movement comes from MoveStrafing and MoveForward, which the AI move helper or input set
        // earlier in the tick.
        MoveEntityWithHeading(MoveStrafing, MoveForward);

        Collide();
    }

    public virtual void MoveEntityWithHeading(float strafe, float forward)
    {
        if (IsInWater)
        {
            // A player with gravity off skips the swimming branch and uses normal movement.
            if (!(this is PlayerEntity) || IsGravity)
            {
                var startY = Position.y;
                MoveFlying(strafe, forward, 0.02f);
                MoveEntity(Motion.x, Motion.y, Motion.z);
                // Water damps all motion by 0.8 each tick and adds a 0.02 sink.
                Motion *= 0.8f;
                Motion.y -= 0.02f;
                if (IsCollidedHorizontally)
                {
                    // When moving into a wall, the body is boosted up 0.3 if
                    // IsOffsetPositionInLiquid accepts the spot 0.6 above its starting height this
                    // tick.
                    if (IsOffsetPositionInLiquid(Motion.x, Motion.y + 0.6f - Position.y + startY, Motion.z))
                    {
                        Motion.y = 0.3f;
                    }
                }
                return;
            }
        }


        if (HandleLavaMovement)
        {
            if (!(this is PlayerEntity) || IsGravity)
            {
                var startY = Position.y;
                MoveFlying(strafe, forward, 0.02f);
                MoveEntity(Motion.x, Motion.y, Motion.z);
                // Lava damps by 0.5 instead of water's 0.8, so movement there is slower.
                Motion *= 0.5f;
                Motion.y -= 0.02f;
                if (IsCollidedHorizontally)
                {
                    if (IsOffsetPositionInLiquid(Motion.x, Motion.y + 0.6f - Position.y + startY, Motion.z))
                    {
                        Motion.y = 0.3f;
                    }
                }
                return;
            }
        }

        // The friction factor is 0.91 in the air. On the ground, the block below (found with the
        // same negated x) scales it by its slipperiness, and 0.546 is used when there is no block.
        var friction = 0.91f;

        if (IsGrounded)
        {
            friction = 0.54600006f;
            
            var block = Map.GetBlock(Mathf.FloorToInt(-Position.x), Mathf.FloorToInt(BoundingBox.MinY) - 1, Mathf.FloorToInt(Position.z));
            if (block != null)
            {
                friction = block.Slipperiness*0.91f;
            }
        }

        // 0.16277136 is 0.546 cubed, so default ground friction gives accelerationScale = 1 and an acceleration
        // of exactly LandMovementFactor. A block with slipperiness 0.98 gives friction of about 0.892
        // and accelerationScale of about 0.23, so the push is much weaker.
        var accelerationScale = 0.16277136f/(friction*friction*friction);

        // On the ground the push is LandMovementFactor times accelerationScale; in the air it is the fixed
        // JumpMovementFactor.
        float acceleration;
        if (IsGrounded)
        {
            acceleration = LandMovementFactor;
            acceleration *= accelerationScale;
        }
        else
        {
            acceleration = JumpMovementFactor;
        }

        MoveFlying(strafe, forward, acceleration);
        // Friction is recomputed after MoveFlying by the same rule, then applied after MoveEntity
        // below.
        friction = 0.91f;

        if (IsGrounded)
        {

            friction = 0.54600006f;
            
            var block = Map.GetBlock(Mathf.FloorToInt(-Position.x), Mathf.FloorToInt(BoundingBox.MinY) - 1, Mathf.FloorToInt(Position.z));
            if (block != null)
            {
                friction = block.Slipperiness*0.91f;
            }
        }

        // On a ladder, horizontal speed is clamped to ±0.15 and descent to 0.15 per tick. Fall
        // distance is cleared, so climbing down never causes fall damage.
        if (IsOnLadder)
        {
            var maxLadderSpeed = 0.15f;

            if (Motion.x < -maxLadderSpeed)
            {
                Motion.x = -maxLadderSpeed;
            }

            if (Motion.x > maxLadderSpeed)
            {
                Motion.x = maxLadderSpeed;
            }

            if (Motion.z < -maxLadderSpeed)
            {
                Motion.z = -maxLadderSpeed;
            }

            if (Motion.z > maxLadderSpeed)
            {
                Motion.z = maxLadderSpeed;
            }

            FallDistance = 0f;

            if (Motion.y < -0.15f)
            {
                Motion.y = -0.15f;
            }

            // A sneaking player holds position on the ladder instead of sliding down.
            var isSneakingPlayer = IsSneaking && this is PlayerEntity;

            if (isSneakingPlayer && Motion.y < 0.0f)
            {
                Motion.y = 0.0f;
            }
        }

        MoveEntity(Motion.x, Motion.y, Motion.z);

        // Pushing into a wall while on a ladder climbs at 0.2 per tick.
        if (IsCollidedHorizontally && IsOnLadder)
        {
            Motion.y = 0.2f;
        }

        if (IsGravity)
        {
            Motion.y -= 0.08f;
        }

        // With gravity off and no input, friction becomes zero, so a flying body stops at once
        // instead of drifting.
        if (Mathf.Approximately(strafe, 0f) && Mathf.Approximately(forward, 0f) && !IsGravity)
        {
            friction = 0f;
        }
        
        // Vertical speed is damped by 0.98 under gravity, and otherwise by the same friction as
        // horizontal motion.
        Motion.y *= IsGravity ? 0.98f : friction;
        Motion.x *= friction;
        Motion.z *= friction;
    }

    public virtual void SetStrafingAndForward(float strafing,float forward)
    {
        MoveStrafing = strafing;
        MoveForward = forward;
    }

    public float MoveForward { get; set; }

    public float MoveStrafing { get; set; }

    protected virtual void UpdateAiTick()
    {
    }

    /// <summary>
    /// The order matters. The sensing cache is cleared before tasks query it, and target tasks
    /// choose targets before ordinary tasks act on them. Navigation then runs before the move, look
    /// and jump helpers, which turn the tick's decisions into MoveStrafing, rotation and jumping.
    /// </summary>
    protected virtual void UpdateAiTasks()
    {
        if (IsDead || !Enabled || !gameObject.activeSelf)
        {
            return;
        }

        // Age counts AI ticks only, because it advances nowhere else.
        Age += 1;
        EntitySenses.ClearSensingCache();
        TargetTasks.OnUpdateTasks();
        Tasks.OnUpdateTasks();

        PathNavigate.OnUpdateNavigation();
        UpdateAiTick();
        MoveHelper.OnUpdate();
        LookHelper.OnUpdateLook();
        JumpHelper.DoJump();
    }

    public virtual void DoJump()
    {
        JumpHelper.SetJumping();
    }
    #endregion

    public virtual void Jump()
    {
        Motion.y = 0.42f * Player.MaxWalkSpeedMultiplier;
    }

    protected void Collide()
    {
        // Neighbours within 0.2 of the bounding box horizontally count as touching, and each
        // pushable one is asked to apply the push.
        var entities = Map.GetEntitiesWithinAABBExcludingEntity(this, BoundingBox.Expand(0.2f, 0f, 0.2f));

        if (entities.Count == 0)
        {
            return;
        }

        for (var index = 0; index < entities.Count; index++)
        {
            var entity = entities[index];
            if (entity.CanBePushed)
            {
                CollideWithEntity(entity);
            }
        }
    }

    protected virtual void CollideWithEntity(Entity entity)
    {
        entity.ApplyEntityCollision(this);
    }

    #region Collisions Entity/Entity

    public override void ApplyEntityCollision(Entity entity)
    {
        if (entity == null)
        {
            return;
        }

        var xDist = entity.Position.x - Position.x;
        var zDist = entity.Position.z - Position.z;

        // The larger axis distance stands in for the true distance. Below 0.01 nothing happens,
        // which also avoids dividing by zero.
        var greatestDist = Mathf.Max(Mathf.Abs(xDist), Mathf.Abs(zDist));

        if (greatestDist >= 0.01f)
        {
            // Worked example: xDist 0.25 and zDist 0 give greatest 0.25 and a square root of 0.5,
            // so xDist becomes 0.5. Then pushScale is 2, clamped to 1, and scaling by 0.05 gives 0.025,
            // so the two bodies are pushed 0.025 apart along x.
            greatestDist = Mathf.Sqrt(greatestDist);
            xDist /= greatestDist;
            zDist /= greatestDist;

            var pushScale = 1.0f/greatestDist;

            if (pushScale > 1.0f)
            {
                pushScale = 1.0f;
            }

            xDist *= pushScale;
            zDist *= pushScale;

            xDist *= 0.05f;
            zDist *= 0.05f;

            // The pushes are equal and opposite, moving each body away from the other.
            AddVelocity(-xDist, 0.0f, -zDist);
            entity.AddVelocity(xDist, 0.0f, zDist);
        }
    }

    #endregion

    public virtual ItemStack GetRareDropItem()
    {
        return null;
    }

    public bool HasHome()
    {
        return false;
    }

    public bool IsWithinHomeDistance(int x, int y, int z)
    {
        return true;
    }

    public bool IsWithinHomeDistance(Vector3i position)
    {
        return IsWithinHomeDistance(position.x, position.y, position.z);
    }

    public virtual float GetBlockPathWeight(int x, int y, int z)
    {
        return 0.0f;
    }

    public LivingEntity RevengeTarget
    {
        get
        {
            return _entityLivingToAttack;
        }

        set
        {
            _entityLivingToAttack = value;
            // Setting a target starts a 100-tick revenge timer; clearing it resets the timer to
            // zero.
            _revengeTimer = _entityLivingToAttack != null ? 100 : 0;
        }
    }

    public virtual LivingEntity AttackTarget { get; set; }

    public int Age { get; set; }

    public virtual void EatGrassBonus()
    {
    }

    public LivingEntity LastAttackingEntity
    {
        get
        {
            return _lastAttackingEntity;
        }

        // Null assignments are ignored, so the last attacker is kept until a new one replaces it.
        set
        {
            if (value != null)
            {
                _lastAttackingEntity = value;
            }
        }
    }

    public virtual void AttackEntityAsMob(Entity entity)
    {
        LastAttackingEntity = entity as LivingEntity;
    }

    public virtual int AttackPoints
    {
        get { return 0; }
    }

    public float SpeedModifier
    {
        get { return _speedModifier; }
        set { _speedModifier = value; }
    }
}
