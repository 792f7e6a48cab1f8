using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The skater of a run: moves forward at MovementSpeed, falls, jumps, lands on roofs, ramps and
/// rails, is blocked by walls, and steps its powerups and boosts. Contacts are box tests against
/// the elements the level spawner has placed.
/// </summary>
public class GamePlayer : MonoBehaviour
{
    public class HitInfo
    {
        public int Damage = 1;
        public GameSession.GameDeathType DeathType;
    }

    public delegate void HitEventHandler(GamePlayer player, HitInfo hitInfo);

    public event HitEventHandler OnHit;
    public event Action<GamePlayer, int> Jumped;

    public Collider controller;
    public GamePlayerSkinner skinner;
    public TrailEffect trailEffect;
    /// <summary>Width and height of the body box; the feet are at the transform position.</summary>
    public Vector2 bodySize = new Vector2(0.5f, 1.4f);
    /// <summary>Rises up to this are walked onto, up to stumbleHeight stumbled onto; higher faces are walls.</summary>
    public float stepHeight = 0.3f;
    public float stumbleHeight = 0.6f;
    public float stumbleDuration = 1.0f;

    [NonSerialized] public Transform _transform;
    [NonSerialized] public GamePlayerAnimator animator;
    public Func<float> MovementSpeed;

    public List<BoostBehaviour> ActiveBoosts = new List<BoostBehaviour>();
    public List<Powerup> ActivePowerups = new List<Powerup>();

    private Game game;
    private GameSettings settings;
    private int hitPoints;
    private int jumps;
    private bool grounded;
    private bool touchingWall;
    private float lastSlope;
    private float stumbleTimer;
    private float minimumVelocity;
    private bool hasMinimumVelocity;
    private int scoredMeters;
    private List<Surface> surfaces = new List<Surface>();

    private enum SurfaceKind { Box, Ramp, Rail }

    private struct Surface
    {
        public SurfaceKind kind;
        public Vector3 min;
        public Vector3 max;
    }

    public Game Game { get { return game; } }
    /// <summary>The player is dead at 0; hit points given back end drowning too.</summary>
    public int HitPoints
    {
        get { return hitPoints; }
        set
        {
            hitPoints = value;
            if (hitPoints > 0)
                IsDrowning = false;
        }
    }

    public bool IsDead { get { return hitPoints <= 0; } }
    public bool IsDrowning { get; private set; }
    public bool IsFlying { get; set; }
    public bool IsGrinding { get; private set; }
    public bool IsStumbling { get; private set; }
    public bool IsResurrecting { get; set; }
    public bool StandingStillDisabled { get; set; }
    public bool GrindingDisabled { get; set; }
    public bool SuperSkateModeActive { get; set; }
    public bool LimitsEnabled { get; set; }
    /// <summary>Hits do no damage until the player is grounded again (a flight that must not kill on landing).</summary>
    public bool LandingProtected { get; set; }
    public int MaxJumpCount { get; set; }
    public float GravityMultiplier { get; set; }
    /// <summary>Height of a cloud that carries the player over gaps; float.MinValue when there is none.</summary>
    public float CloudFloor { get; set; }
    /// <summary>Lowest (x) and highest (y) height the player may reach while LimitsEnabled.</summary>
    public Vector2 Limits { get; set; }
    /// <summary>Velocity in units per second.</summary>
    public Vector3 Movement { get; set; }
    /// <summary>The displacement of the last update, without outside teleports.</summary>
    public Vector3 Velocity { get; private set; }
    public Vector3 LastGroundedPosition { get; private set; }
    /// <summary>Top of the highest surface under the player at the last update; float.MinValue over a gap.</summary>
    public float GroundHeight { get; private set; }

    public bool DoubleJump { get { return jumps >= 2; } }

    public bool StandingStill { get { return !StandingStillDisabled && Movement.x <= 0.0f; } }

    public float StumblingProgress { get { return Mathf.Clamp01(stumbleTimer / stumbleDuration); } }

    public Vector3 BodyCenter { get { return _transform.position + new Vector3(0, bodySize.y * 0.5f, 0); } }

    public void Initialize(Game game)
    {
        this.game = game;
        _transform = transform;
        animator = new GamePlayerAnimator(this);
    }

    public void Reset(GameSettings settings)
    {
        this.settings = settings;
        ClearPowerups();
        ClearBoosts();
        HitPoints = 1;
        MaxJumpCount = 2;
        GravityMultiplier = 1.0f;
        CloudFloor = float.MinValue;
        jumps = 0;
        scoredMeters = 0;
        grounded = false;
        touchingWall = false;
        lastSlope = 0;
        hasMinimumVelocity = false;
        IsFlying = IsResurrecting = false;
        StandingStillDisabled = GrindingDisabled = SuperSkateModeActive = LimitsEnabled = LandingProtected = false;
        IsGrinding = false;
        ResetStumble();
        Movement = Vector3.zero;
        Velocity = Vector3.zero;
        LastGroundedPosition = _transform.position;
        GroundHeight = float.MinValue;
    }

    /// <summary>
    /// Puts the player at a position and drops the velocity, so the move does not count as skating.
    /// </summary>
    public void SetPosition(Vector3 position)
    {
        _transform.position = position;
        Movement = Vector3.zero;
    }

    public void SwitchCharacter(Character character)
    {
        skinner.CreateSkin(character.Definition);
    }

    public void Jump()
    {
        if (IsFlying || jumps >= MaxJumpCount)
            return;

        jumps++;
        float velocity = jumps == 1 ? settings.JumpVelocity : (jumps == 2 ? settings.DoubleJumpVelocity : settings.TripleJumpVelocity);
        Movement = new Vector3(Movement.x, velocity, Movement.z);
        grounded = false;
        IsGrinding = false;
        if (Jumped != null)
            Jumped(this, jumps);
    }

    /// <summary>
    /// Keeps the fall speed at or above the value for the next update (hover).
    /// </summary>
    public void SetMinimumVelocity(float velocity)
    {
        minimumVelocity = velocity;
        hasMinimumVelocity = true;
    }

    public void StopGrinding()
    {
        IsGrinding = false;
    }

    public void Stumble()
    {
        IsStumbling = true;
        stumbleTimer = 0;
    }

    public void ResetStumble()
    {
        IsStumbling = false;
        stumbleTimer = 0;
    }

    /// <summary>
    /// Runs the hit handlers, which may lower the damage, then takes what is left from the hit points.
    /// A landing-protected player is not hit.
    /// </summary>
    public void Hit(HitInfo hitInfo)
    {
        if (LandingProtected)
            return;
        if (OnHit != null)
            OnHit(this, hitInfo);
        if (hitInfo.Damage > 0)
        {
            HitPoints -= hitInfo.Damage;
            if (IsDead)
                game.Session.TrySetDeathType(hitInfo.DeathType, _transform.position);
        }
    }

    public void Drown()
    {
        HitPoints = 0;
        IsDrowning = true;
        game.Session.TrySetDeathType(GameSession.GameDeathType.Drowning, _transform.position);
    }

    /// <summary>
    /// True while playing when the point is within radius of the body box.
    /// </summary>
    public bool Touches(Vector3 point, float radius)
    {
        if (game.CurrentState != Game.State.Playing)
            return false;
        Vector3 position = _transform.position;
        float dx = Mathf.Max(Mathf.Abs(point.x - position.x) - bodySize.x * 0.5f, 0);
        float dy = Mathf.Max(Mathf.Abs(point.y - (position.y + bodySize.y * 0.5f)) - bodySize.y * 0.5f, 0);
        return dx * dx + dy * dy <= radius * radius;
    }

    public void ActivateBoost(Game game, BoostBehaviour boost)
    {
        ActiveBoosts.Add(boost);
        boost.Begin(game, this);
    }

    public T GetActiveBoost<T>() where T : BoostBehaviour
    {
        for (int i = 0; i < ActiveBoosts.Count; ++i)
        {
            T boost = ActiveBoosts[i] as T;
            if (boost != null)
                return boost;
        }
        return null;
    }

    public void ClearBoosts()
    {
        for (int i = 0; i < ActiveBoosts.Count; ++i)
        {
            ActiveBoosts[i].End();
            ActiveBoosts[i].Destroy();
        }
        ActiveBoosts.Clear();
    }

    public void ClearPowerups()
    {
        for (int i = 0; i < ActivePowerups.Count; ++i)
        {
            ActivePowerups[i].End();
            ActivePowerups[i].Destroy();
        }
        ActivePowerups.Clear();
    }

    public bool IsPowerUpActive(PowerupType type)
    {
        for (int i = 0; i < ActivePowerups.Count; ++i)
        {
            if (ActivePowerups[i].powerupType == type && !ActivePowerups[i].IsFinished)
                return true;
        }
        return false;
    }

    /// <summary>
    /// One frame of movement: speed, gravity, contacts, limits; then the score for new metres, the
    /// stumble, the powerups, the boosts and the animation.
    /// </summary>
    public void UpdatePlayer()
    {
        float dt = Time.deltaTime;
        Vector3 position = _transform.position;
        Vector3 movement = Movement;
        movement.x = controller.enabled ? MovementSpeed() : 0.0f;
        if (!IsFlying)
            movement.y -= settings.Gravity * GravityMultiplier * dt;
        if (hasMinimumVelocity)
        {
            movement.y = Mathf.Max(movement.y, minimumVelocity);
            hasMinimumVelocity = false;
        }
        movement.y = Mathf.Min(movement.y, settings.MaxJumpVelocity);

        Vector3 next = position + movement * dt;
        Collide(position, ref next, ref movement);

        if (LimitsEnabled)
        {
            if (next.y < Limits.x)
            {
                next.y = Limits.x;
                movement.y = Mathf.Max(movement.y, 0);
                grounded = true;
            }
            else if (next.y > Limits.y)
            {
                next.y = Limits.y;
                movement.y = Mathf.Min(movement.y, 0);
            }
        }

        if (grounded)
        {
            jumps = 0;
            LandingProtected = false;
            LastGroundedPosition = next;
        }
        if (next.y < game.LevelSpawner.BottomAnchor)
            game.Session.TrySetDeathType(GameSession.GameDeathType.Falling, next);

        Movement = movement;
        Velocity = next - position;
        _transform.position = next;

        int meters = game.Session.SkateDistanceDisplayValue;
        if (meters > scoredMeters)
        {
            game.Session.GiveScore(meters - scoredMeters);
            scoredMeters = meters;
        }

        if (IsStumbling)
        {
            stumbleTimer += dt;
            if (stumbleTimer >= stumbleDuration)
                ResetStumble();
        }

        StepPowerups();
        StepBoosts();
        skinner.skin.GroundHeight = GroundHeight;
        animator.Step();
    }

    void StepPowerups()
    {
        for (int i = 0; i < ActivePowerups.Count; ++i)
        {
            Powerup powerup = ActivePowerups[i];
            powerup.Step();
            if (powerup.IsFinished)
            {
                powerup.End();
                ActivePowerups.RemoveAt(i--);
                powerup.Destroy();
            }
        }
    }

    void StepBoosts()
    {
        for (int i = 0; i < ActiveBoosts.Count; ++i)
        {
            BoostBehaviour boost = ActiveBoosts[i];
            boost.Step();
            if (boost.IsFinished)
            {
                boost.End();
                ActiveBoosts.RemoveAt(i--);
                boost.Destroy();
            }
        }
    }

    /// <summary>
    /// Blocks the move at wall faces, then lands on the highest surface crossed on the way down.
    /// Flying skips both; the ground height is still measured.
    /// </summary>
    void Collide(Vector3 position, ref Vector3 next, ref Vector3 movement)
    {
        CollectSurfaces();
        float halfWidth = bodySize.x * 0.5f;
        bool blocked = false;

        for (int i = 0; !IsFlying && i < surfaces.Count; ++i)
        {
            Surface s = surfaces[i];
            if (s.kind == SurfaceKind.Box && position.x + halfWidth <= s.min.x + 0.001f && next.x + halfWidth > s.min.x
                && next.y < s.max.y - stumbleHeight && next.y + bodySize.y > s.min.y)
            {
                next.x = s.min.x - halfWidth;
                blocked = true;
            }
        }

        float support = float.MinValue;
        SurfaceKind supportKind = SurfaceKind.Box;
        float supportSlope = 0;
        GroundHeight = CloudFloor <= next.y + stepHeight ? CloudFloor : float.MinValue;
        for (int i = 0; i < surfaces.Count; ++i)
        {
            Surface s = surfaces[i];
            float slope = 0;
            float top = s.max.y;
            if (s.kind == SurfaceKind.Ramp)
            {
                if (next.x < s.min.x || next.x > s.max.x)
                    continue;
                slope = (s.max.y - s.min.y) / Mathf.Max(s.max.x - s.min.x, 0.001f);
                top = s.min.y + (next.x - s.min.x) * slope;
            }
            else if (next.x + halfWidth < s.min.x || next.x - halfWidth > s.max.x)
                continue;

            float reach = s.kind == SurfaceKind.Box ? stumbleHeight : stepHeight;
            if (top <= next.y + reach && top > GroundHeight)
                GroundHeight = top;
            if (!IsFlying && movement.y <= 0 && position.y >= top - reach && next.y <= top && top > support)
            {
                support = top;
                supportKind = s.kind;
                supportSlope = slope;
            }
        }
        if (!IsFlying && movement.y <= 0 && CloudFloor > support && position.y >= CloudFloor && next.y <= CloudFloor)
        {
            support = CloudFloor;
            supportKind = SurfaceKind.Box;
            supportSlope = 0;
        }

        // Running into a wall hurts once; a wall met in the air only stops the player.
        bool runsIntoWall = blocked && grounded;
        if (runsIntoWall && !touchingWall)
        {
            Stumble();
            Hit(new HitInfo { DeathType = GameSession.GameDeathType.Stumble });
        }
        touchingWall = runsIntoWall;

        if (support > float.MinValue)
        {
            if (supportKind == SurfaceKind.Box && support - position.y > stepHeight)
                Stumble();
            next.y = support;
            movement.y = 0;
            grounded = true;
            IsGrinding = supportKind == SurfaceKind.Rail && !GrindingDisabled;
            lastSlope = supportSlope;
        }
        else
        {
            // Leaving a ramp keeps its climb as upward speed.
            if (grounded && lastSlope > 0)
                movement.y = Mathf.Max(movement.y, lastSlope * movement.x);
            grounded = false;
            IsGrinding = false;
            lastSlope = 0;
        }
    }

    /// <summary>
    /// Solid boxes are the Boundables of the play layer (cloud bridges and water are not); an element
    /// with a ramp collider is a ramp along its bounds diagonal, a Rail a grind line on its top.
    /// </summary>
    void CollectSurfaces()
    {
        surfaces.Clear();
        BetterList<GameElementTraits> elements = game.LevelSpawner.GameElementSpawner.SpawnedElements;
        for (int i = 0; i < elements.size; ++i)
        {
            GameElementTraits element = elements[i];
            if (element is CloudBridge || element is Water)
                continue;
            Boundable boundable = element.GetComponent<Boundable>();
            if (boundable == null)
                continue;
            GameElementBoundable ramp = element.GetComponent<GameElementBoundable>();
            Surface surface;
            surface.kind = element is Rail ? SurfaceKind.Rail : (ramp != null && ramp.boxCollider != null ? SurfaceKind.Ramp : SurfaceKind.Box);
            surface.min = Vector3.Min(boundable.WorldMin, boundable.WorldMax);
            surface.max = Vector3.Max(boundable.WorldMin, boundable.WorldMax);
            surfaces.Add(surface);
        }
    }
}
