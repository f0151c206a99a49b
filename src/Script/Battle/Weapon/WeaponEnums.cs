// 武器属性（数值为 WeaponModifierComponent 备份数组 float[62] 的下标）
public enum EWEAPON_ATTRIB
{
    /// <summary>
    /// Each value is a slot index in the modifier's backup array, so changing a value changes which
    /// slot the attribute reads; gaps such as 5, 9 and 14–19 have no named attribute.
    /// </summary>
    HIT_TYPE = 0,
    HIT_ADDIT = 1,
    HIT_DAMAGE = 2,
    HIT_RADIUS = 3,
    HIT_MOMENTUM = 4,

    AMMO_SIZE = 6,
    AMMO_SPARE = 7,
    AMMO_RELOAD = 8,

    FIRE_RANGE = 10,
    FIRE_SPREED = 11,
    FIRE_INTERVAL = 12,
    FIRE_MULTIPLE = 13,

    B_TRACK = 20,
    B_BOUNCE = 21,
    B_THROUGH = 22,
    B_EXPLOSIVE = 23,
    B_PIERCEDWALL = 24,

    ZOOM_SCALE = 30,
    ZOOM_TOSCALE = 31,

    /// <summary>
    /// PROJECTILE_SPEED takes 40, 41 and 42, so the next attribute, SHOULD_APPLY_GRAVITY, starts at
    /// 43.
    /// </summary>
    PROJECTILE_SPEED = 40,          // +1 MaxMoveSpeed, +2 MaxLimitDistance
    SHOULD_APPLY_GRAVITY = 43,
    PROJECTILE_GRAVITY_SCALE = 44,

    TRAJECTORY_METHOD = 50,
    TRAJECTORY_ANTIGRAVITY = 51,

    EXPLODE_FACTOR = 55,
    EXPLODE_RADIUS = 56,
}

// 子弹类型（研究 C_* = 170 + 值）
public enum EWEAPON_BULLET
{
    /// <summary>
    /// For example, KNIFE 4 gives research id 174, which is C_KNIFE.
    /// </summary>
    FIST = 0,
    BOMB = 1,
    ARROW = 2,
    BULLET = 3,
    KNIFE = 4,
    RUBBER = 5,
    GLODENS = 6,
    FIREBALL = 7,
    LASERBEAM = 8,
    LIGHTSABER = 9,
    GASBOMB = 10,
    DYNAMITE = 11,
    SUPERSBOMB = 12,
    TRACEMISSILE = 13,
    ARCANENOVAS = 14,
}

// 弹道（研究 T_* = 150 + 值）
public enum EWEAPON_TRAJECTORY
{
    /// <summary>
    /// For example, CURVE 3 gives research id 153, which is T_CURVE.
    /// </summary>
    LINEAR = 0,
    AROUND = 1,
    K_ZONG = 2,
    CURVE = 3,
    BOOMERANG = 4,
    POLYLINE = 5,
}

// 弹幕（研究 B_* = 130 + 值）
public enum EWEAPON_BARRAGE
{
    FORWARD = 0,
    SCATTERING = 1,
    CONTINUE = 2,
    BACKWARD = 3,
    LEFT_RIGHT = 4,
    FORWARD_3 = 5,
    SIDE_4 = 6,
}

// 拖尾（PC_Movement.SFX_Trails 的下标）
public enum EWEAPON_TRAIL
{
    /// <summary>
    /// Renumbering or reordering these values changes which trail is shown.
    /// </summary>
    ORIGIN = 0,
    RED = 1,
    FIRE = 2,
    ICE = 3,
    THUNDER = 4,
    BLUE = 5,
    HOMING = 6,
}
