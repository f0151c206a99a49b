// Research (upgrade) ids: the ID column of TextAssets/Reasearch_Tbl; the names are also localisation keys.
public enum EREASEARCH_UPGRADE {
    EYE = 1,
    HP_UP = 11,
    GEM_UP = 12,
    EXPR_UP = 13,
    ARMOR_UP = 14,
    LVUP_ADDHP = 16,
    GIVEHP_ADDUP = 17,
    HEADSHOT = 20,
    ANTI_DAMAGE = 21,
    ADD_MOVESPEED = 22,

    // weapons: 50 + weapon type
    WEAPON_GLOVES = 51,
    WEAPON_THROW = 52,
    WEAPON_GUNS = 53,
    WEAPON_BOW = 54,
    WEAPON_STAFF = 55,

    DMG_ARSON = 60,
    DMG_MELEES = 61,
    DMG_PROJECTILE = 62,

    CURSES_BOMB = 70,
    CURSES_ARROW = 71,

    TWINING_MAXS = 80,
    TWINING_SPEED = 81,
    TWINING_ZOOMSCALE = 82,
    TWINING_ZOOMS = 83,
    TWINING_ANGELS = 84,
    TWINING_COPYIED = 85,

    // companions 90..98: the value is also the FactoryObjects object ID
    GET_SHIELD = 90,
    GET_SHURIKEN = 91,

    B_TRACK = 100,
    B_BOUNCE = 101,
    B_RANGES = 102,
    B_AMMOCLIP = 103,
    B_TOOTHPICKS = 104,
    B_S2L = 105,
    B_TINY = 106,
    B_LARGE = 107,
    B_STRONGER = 108,
    B_COFFEE = 110,
    B_ANALEPTIC = 111,
    B_INTERVAL = 116,

    // barrage: 130 + EWEAPON_BARRAGE
    B_FORWARD = 130,
    B_SCATTERING = 131,
    B_CONTINUE = 132,
    B_BACKWARD = 133,
    B_LEFT_RIGHT = 134,
    B_FORWARD_3 = 135,
    B_SIDE_4 = 136,

    // trajectory: 150 + EWEAPON_TRAJECTORY
    T_LINEAR = 150,
    T_AROUND = 151,
    T_K_ZONG = 152,
    T_CURVE = 153,
    T_BOOMERANG = 154,
    T_POLYLINE = 155,
    T_ANTI_GRAVITY = 160,

    // bullet: 170 + EWEAPON_BULLET
    C_KNIFE = 174,
    C_RUBBER = 175,
    C_GLODENS = 176,
    C_FIREBALL = 177,
    C_LASERBEAM = 178,
    C_LIGHTSABER = 179,
    C_GASBOMB = 180,
    C_DYNAMITE = 181,
    C_SUPERSBOMB = 182,
    C_TRACEMISSILE = 183,

    // hit add-on: 199 + HIT_ADDIT
    ADDIT_BURN = 200,
    ADDIT_SLOWED = 201,
    ADDIT_SHOCKED = 202,
    ADDIT_POISONED = 203,
    ADDIT_BSS_UP = 204,

    // specialisation: 300 + Modify_Specify id
    SPEC_SNIPER = 301,
    SPEC_LONGRANGE = 302,
    SPEC_GATLIN = 303,
    SPEC_SHOTGUN = 304,
    SPEC_FLAMEBURN = 305,

    // geniuses (hero passives), cached from GENIUS_USE_BEGIN to 898
    GENIUS_USE_BEGIN = 800,
    GENIUS_KILL_ADDHP = 801,
    GENIUS_KILL_ADDSPEED = 802,
    GENIUS_REDBLOOD_ADDSPEED = 803,
    GENIUS_REDBLOOD_ADDDAMAGE = 804,
    GENIUS_FRENZY_CRIT = 805,
    GENIUS_AFFLUENT = 806,
}
