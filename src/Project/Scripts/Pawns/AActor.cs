/*
 * Health, team and damage logic for game actors. TakeDamage ignores dead or undamageable actors,
 * turns the raw amount into actual damage with calcActualDamage, applies it through ChangeHealth
 * and the clamping Health setter, raises the damage notification, and calls Died once health
 * reaches zero. Died runs only once per life: it credits a living killer, runs doDying (which
 * raises the dying event), then raises the died event. Awake resets every id to -1 and health to
 * 1000 of 1000, and Respawn restores full health and the alive flags.
 */
using UnityEngine;

public class AActor : AObject
{
    public delegate void ENotify_Update(int currHealth);
    public delegate void ENotify_Changed(int oldHealth, int currHealth);
    public delegate void ENotify_TargetEvent(AActor aTarget, AActor aKiller);
    public delegate void ENotify_TargetDamage(AActor aTarget, AActor aDamager, int dmgAmount, int dmgType, Vector3 hitLoc, Vector3 hitMomentum);
    public event ENotify_Update OnNotify_HealthUpdate;		                    //当前生命改变
    public event ENotify_Changed OnNotify_HealthChanged;		                    //当前生命变更
    public ENotify_TargetEvent OnNotify_EvtDying;
    public ENotify_TargetEvent OnNotify_EvtDied;
    public ENotify_TargetEvent OnNotify_EvtKilled;
    public ENotify_TargetDamage OnNotify_TakeDamage;


    public bool IsInvincible = false;												//是否无敌
    [SerializeField]
    protected bool bCreatures = true;
    public bool IsCreatures { get { return bCreatures; } }

    protected int currHealth = 100;                     //当前生命值
    public bool IsLocalPlayer { get; protected set; }
    /// <summary>
    /// Float division, so a MaxHealth of zero yields infinity or NaN rather than an exception.
    /// </summary>
    public float HealthRate { get { return (float)Health / (float)this.MaxHealth; } }
    public int MaxHealth { get; protected set; }						//最大生命
    public int Health
    {
        get { return currHealth; }
        // Clamps to the range 0 to MaxHealth before raising OnNotify_HealthUpdate; with MaxHealth
        // 1000, setting 1200 stores 1000 and setting -50 stores 0.
        set
        {
            currHealth = Mathf.Min(this.MaxHealth, value);
            currHealth = Mathf.Max(currHealth, 0);
            if (OnNotify_HealthUpdate != null) OnNotify_HealthUpdate(currHealth);
        }

    }					//当前生命
    public bool IsAlive { get; set; }															//是否存活
    public bool IsInvisible { get; set; }															//是否不可见(隐身)
    public int ActorID { get; set; }														//角色编号
    public int PawnID { get; set; }															//附身编号
    public int TeamID { get; set; }															//团队编号
    public int PlayerID { get; set; }														//玩家编号
    public Color PlayerColor { get; set; }													//玩家颜色
    public AActor LastDamager { get; set; }
    public AActor LastKiller { get; set; }

    public override void Awake()
    {
        base.Awake();
        ActorID = -1;
        PawnID = -1;
        TeamID = -1;
        PlayerID = -1;
        PlayerColor = Color.white;
        MaxHealth = 1000;
        currHealth = 1000;
        IsAlive = true;                         //是否存活
        IsInvisible = false;                    //是否不可见(隐身)
        IsInvincible = false;                   //是否无敌
        IsLocalPlayer = false;
    }

    public virtual void Respawn()
    {
        IsAlive = true;
        IsInvisible = false;
        IsInvincible = false;
        // Writes the field directly, so respawning does not raise OnNotify_HealthUpdate.
        currHealth = MaxHealth;
    }

    public virtual void TickAI(float deltaTime)
    {
    }

    public bool IsSameTeam(AActor aActor)
    {
        // -1 means no team, so two actors that both have TeamID -1 are never treated as teammates.
        return (aActor.TeamID != -1 && aActor.TeamID == this.TeamID);
    }

    public bool IsSamePlayer(int pID)
    {
        return (pID != -1 && pID == this.PlayerID);
    }

    public bool IsSameTeam(int tID)
    {
        return (tID != -1 && tID == this.TeamID);
    }

    public bool IsValidTarget()
    {
        return (this.bCanBeDamaged && this.IsAlive);
    }

    public bool IsDamageTarget(AActor aActor)
    {
        // A target must be non-null, not this actor, damageable, alive and on another team; actors
        // without a team (-1) are always targets of each other.
        return (null != aActor && this != aActor) && (aActor.bCanBeDamaged && aActor.IsAlive && !aActor.IsSameTeam(this));
    }

    //附加伤害
    public virtual float CalcAdditionalDamage(float baseDamage, int dmgType, ref bool hasCrit)
    {
        hasCrit = false;
        return 0;
    }

    public virtual float CalcReductionDamage(AActor dmgCauser, float baseDamage, int dmgType, Vector3 hitLoc)
    {
        return baseDamage;
    }

    public virtual float CalcFireInterval(float baseInterval)
    {
        return baseInterval;
    }

    //获取GetHitPoint
    public virtual bool GetHitPoint(ref Vector3 hitPos)
    {
        return false;
    }

    /// <summary>
    /// Negative amounts become 0; invincibility zeroes damage only when dmgType is 0 or higher, so
    /// negative types still hurt. Reduction runs only on positive amounts and its float result is
    /// truncated and floored at 0: 30 reduced to 12.7 gives 12.
    /// </summary>
    protected virtual int calcActualDamage(AActor dmgCauser, int dmgAmount, int dmgType, Vector3 hitLoc)
    {
        dmgAmount = Mathf.Max(dmgAmount, 0);
        if (this.IsInvincible && dmgType >= 0)
        {
            dmgAmount = 0;
        }

        if (dmgAmount > 0)
        {
            dmgAmount = (int)this.CalcReductionDamage(dmgCauser, dmgAmount, dmgType, hitLoc);
            dmgAmount = Mathf.Max(0, dmgAmount);
        }

        return dmgAmount;
    }

    protected virtual void notifyTakeDamage(AActor dmgCauser, int dmgAmount, int dmgType, Vector3 hitLoc, Vector3 hitMomentum)
    {
        if (OnNotify_TakeDamage != null) OnNotify_TakeDamage(this, dmgCauser, dmgAmount, dmgType, hitLoc, hitMomentum);
    }

    public void ChangeHealth(int value)
    {
        int oldHealth = this.Health;
        // The old value is captured first; the += goes through the clamping setter, so
        // OnNotify_HealthUpdate fires before OnNotify_HealthChanged, and both see the clamped
        // value.
        this.Health += value;
        if (OnNotify_HealthChanged != null) OnNotify_HealthChanged(oldHealth, this.Health);
    }

    public virtual void TakeDamage(int dmgAmount, AActor dmgCauser, Vector3 hitLoc, Vector3 hitMomentum, int dmgType = 0)
    {
        // Dead or undamageable actors return here without any notification.
        if (!this.IsAlive || !bCanBeDamaged) return;

        int newDamage = calcActualDamage(dmgCauser, dmgAmount, dmgType, hitLoc);
        // Zero actual damage leaves health and LastDamager unchanged but still falls through to
        // the notification below.
        if (newDamage != 0)
        {
            ChangeHealth(-newDamage);
            LastDamager = dmgCauser;
        }

        // A zero hit location stands for none given and is replaced by the actor's own location
        // before listeners see it.
        if (hitLoc == Vector3.zero) hitLoc = this.Location;
        notifyTakeDamage(dmgCauser, newDamage, dmgType, hitLoc, hitMomentum);
        // Died guards against a second call, so repeated hits at zero health do not kill twice.
        if (this.Health <= 0)
        {
            Died(dmgCauser, hitLoc, hitMomentum);
        }
    }

    protected virtual void doDying(AActor dmgCauser, Vector3 hitLoc, Vector3 hitMomentum)
    {
        // Stops every coroutine running on this actor before the dying event is raised.
        StopAllCoroutines();
        if (OnNotify_EvtDying != null) OnNotify_EvtDying(this, LastKiller);
    }

    public virtual void KilledTarget(AActor aActor)
    {
        if (OnNotify_EvtKilled != null) OnNotify_EvtKilled(aActor, this);
    }

    public void Died(AActor dmgCauser, Vector3 hitLoc, Vector3 hitMomentum)
    {
        // Makes Died idempotent: only the first call after spawn or Respawn has any effect.
        if (!this.IsAlive) return;

        IsAlive = false;
        // Forces health to at most 0 even when Died is called directly on a healthy actor; the
        // setter clamps to 0 and raises OnNotify_HealthUpdate.
        Health = Mathf.Min(0, Health);
        LastKiller = dmgCauser;
        // Only a killer that is still alive is credited with the kill through KilledTarget.
        if ((null != LastKiller) && LastKiller.IsAlive)
        {
            LastKiller.KilledTarget(this);
        }

        // The order is fixed: the killer is credited first, then doDying raises the dying event,
        // and only then is the died event raised.
        doDying(LastKiller, hitLoc, hitMomentum);
        if (OnNotify_EvtDied != null) OnNotify_EvtDied(this, LastKiller);
    }
}
