/*
 * Upgrade levels for an AI player, kept as floats in a dictionary keyed by the integer value of
 * EREASEARCH_UPGRADE. Initialize must run before Value, ModifyReasearch or AddRecord, because it
 * creates the dictionary and the record list and seeds every key they use. ModifyReasearch adds a
 * step for each upgrade type, scaled by aOpp, or overwrites related keys. The typed properties at
 * the end read values back, truncating to int or testing for a value above zero. AddRecord keeps
 * an ordered history of upgrades that CopyRecord appends to a caller's list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReasearchComponent : ControllerComponent
{
    /// <summary>
    /// Reading or incrementing a key that initCacheValue did not seed throws KeyNotFoundException,
    /// so every upgrade handled below needs a seeded key.
    /// </summary>
    protected Dictionary<int, float> allCachedValue;
    /// <summary>
    /// Ordered history of recorded upgrade values; weapon upgrades may appear twice in a row, as
    /// AddRecord shows.
    /// </summary>
    public List<int> aRecordValue;
    public AIPlayer Owner { get; private set; }
    /// <summary>
    /// PrevRates, PrevSpecify, PrevBullets and PrevTrajectory are reset to -1 and CritCount to 0 by
    /// initCacheValue.
    /// </summary>
    public int PrevRates { get; set; }
    public int PrevSpecify { get; set; }
    public int PrevBullets { get; set; }
    public int PrevTrajectory { get; set; }
    public int CritCount { get; set; }

    public override void AttachTo(AController aCtrl)
    {
        base.AttachTo(aCtrl);
        // The as cast leaves Owner null when the controller is not an AIPlayer.
        Owner = (aCtrl as AIPlayer);
    }

    public override void DeattachFrom()
    {
        // Owner is cleared before the base detach runs.
        Owner = null;
        base.DeattachFrom();
    }

    public override void Initialize()
    {
        // Both collections are replaced, so a second Initialize wipes all levels and the record
        // history.
        aRecordValue = new List<int>();
        allCachedValue = new Dictionary<int, float>();
        initCacheValue();
    }

    protected void initCacheValue()
    {
        //--------------------被动技能--------------------
        allCachedValue[50] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.EYE] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.HP_UP] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.GEM_UP] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.EXPR_UP] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.ARMOR_UP] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.LVUP_ADDHP] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.GIVEHP_ADDUP] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.HEADSHOT] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.ANTI_DAMAGE] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.ADD_MOVESPEED] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.TWINING_MAXS] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.TWINING_SPEED] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.TWINING_ZOOMSCALE] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.DMG_ARSON] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.DMG_MELEES] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.DMG_PROJECTILE] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.CURSES_BOMB] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.CURSES_ARROW] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.B_INTERVAL] = 0;
        // B_FORWARD is the only seeded key that starts at 1 rather than 0.
        allCachedValue[(int)EREASEARCH_UPGRADE.B_FORWARD] = 1;
        allCachedValue[(int)EREASEARCH_UPGRADE.B_CONTINUE] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.B_SCATTERING] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.B_BACKWARD] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.B_LEFT_RIGHT] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.B_FORWARD_3] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.B_SIDE_4] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.ADDIT_BSS_UP] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.ADDIT_BURN] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.ADDIT_SLOWED] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.ADDIT_SHOCKED] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.SPEC_SNIPER] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.SPEC_LONGRANGE] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.SPEC_GATLIN] = 0;
        allCachedValue[(int)EREASEARCH_UPGRADE.SPEC_SHOTGUN] = 0;
        //--------------------技能--------------------
        for (int i = (int)EREASEARCH_UPGRADE.GENIUS_USE_BEGIN; i < 899; ++i)
        {
            allCachedValue[i] = 0;
        }

        // The Prev values start at -1, distinct from any level the dictionary holds after seeding.
        PrevRates = -1;
        PrevSpecify = -1;
        PrevBullets = -1;
        PrevTrajectory = -1;
        CritCount = 0;
    }

    public float Value(EREASEARCH_UPGRADE Val)
    {
        // Throws KeyNotFoundException for an upgrade whose key was not seeded.
        return allCachedValue[(int)Val];
    }
    //记录
    public void AddRecord(EREASEARCH_UPGRADE eRU)
    {
        // A weapon upgrade in the range WEAPON_GLOVES to WEAPON_BOW is added twice once the list
        // is non-empty: starting empty, weapon A gives [A], and a following weapon B gives [A, B,
        // B].
        if (aRecordValue.Count > 0 && eRU >= EREASEARCH_UPGRADE.WEAPON_GLOVES && eRU <= EREASEARCH_UPGRADE.WEAPON_BOW) aRecordValue.Add((int)eRU);
        aRecordValue.Add((int)eRU);
    }

    public void CopyRecord(ref List<int> aList)
    {
        // Appends to the caller's list and keeps its existing contents; the list must be non-null.
        aList.AddRange(aRecordValue);
    }

    /// <summary>
    /// aOpp scales each step and may be negative to remove levels; nothing clamps, so values can
    /// drop below zero. Upgrade types without a case are ignored. B_FORWARD_3 and B_SIDE_4
    /// overwrite other keys instead of adding to their own.
    /// </summary>
    public virtual void ModifyReasearch(EREASEARCH_UPGRADE eRU, float aOpp = 1.0f)
    {
        switch (eRU)
        {
            case EREASEARCH_UPGRADE.EYE:                   //望远镜
                allCachedValue[(int)eRU] += 1.0f * aOpp;
                break;
            case EREASEARCH_UPGRADE.HP_UP:                 //生命值提高
                allCachedValue[(int)eRU] += 1.0f * aOpp;
                break;
            case EREASEARCH_UPGRADE.GEM_UP:                //宝石DropChance
                allCachedValue[(int)eRU] += 1.0f * aOpp;
                break;
            case EREASEARCH_UPGRADE.EXPR_UP:               //经验值DropChance
                // Half step: two calls with aOpp 1 bring EXPR_UP from 0 to 1.0.
                allCachedValue[(int)eRU] += 0.5f * aOpp;
                break;
            case EREASEARCH_UPGRADE.ARMOR_UP:              //护甲
                {
                    const int i = (int)EREASEARCH_UPGRADE.ARMOR_UP;
                    allCachedValue[i] += 1.0f * aOpp;
                }
                break;
            case EREASEARCH_UPGRADE.LVUP_ADDHP:            //升级增加生命
                // Step of 3: two calls with aOpp 1 give 6, which LVUP_AddHP reads as the int 6.
                allCachedValue[(int)eRU] += 3.0f * aOpp;
                break;
            case EREASEARCH_UPGRADE.GIVEHP_ADDUP:          //DropHPPack dropchance
                allCachedValue[(int)eRU] += 1.0f * aOpp;
                break;
            case EREASEARCH_UPGRADE.HEADSHOT:              //爆头
                allCachedValue[(int)eRU] += 1.0f * aOpp;
                break;
            case EREASEARCH_UPGRADE.ANTI_DAMAGE:           //承受伤害
                allCachedValue[(int)eRU] += 1.0f * aOpp;
                break;
            case EREASEARCH_UPGRADE.ADD_MOVESPEED:         //移动速度提升
                allCachedValue[(int)eRU] += 1.0f * aOpp;
                break;
            case EREASEARCH_UPGRADE.TWINING_MAXS:          //双枪最大数量
                allCachedValue[(int)eRU] += 1.0f * aOpp;
                break;
            case EREASEARCH_UPGRADE.TWINING_SPEED :        //移动时双枪缩进
                allCachedValue[(int)eRU] += 1.0f * aOpp;
                break;
            case EREASEARCH_UPGRADE.TWINING_ZOOMSCALE:     //双枪转身速度
                allCachedValue[(int)eRU] += 1.0f * aOpp;
                break;
            case EREASEARCH_UPGRADE.DMG_ARSON:             //火伤
                // Adding aOpp directly is the same step as 1.0f * aOpp used elsewhere.
                allCachedValue[(int)eRU] += aOpp;
                break;
            case EREASEARCH_UPGRADE.DMG_MELEES:            //近战伤
                allCachedValue[(int)eRU] += aOpp;
                break;
            case EREASEARCH_UPGRADE.DMG_PROJECTILE:        //子弹基础伤
                allCachedValue[(int)eRU] += aOpp;
                break;
            case EREASEARCH_UPGRADE.CURSES_BOMB:           //诅咒炸弹，添加数量
                allCachedValue[(int)eRU] += 1.0f * aOpp;
                break;
            case EREASEARCH_UPGRADE.CURSES_ARROW:          //诅咒箭头，添加数量
                allCachedValue[(int)eRU] += aOpp;
                break;
            case EREASEARCH_UPGRADE.B_INTERVAL:            //发射间隔
                allCachedValue[(int)eRU] += 1.0f * aOpp;
                break;
            case EREASEARCH_UPGRADE.B_FORWARD:             //前增多
                allCachedValue[(int)eRU] += 1.0f * aOpp;
                break;
            case EREASEARCH_UPGRADE.B_CONTINUE:            //同火力线
                allCachedValue[(int)eRU] += 1.0f * aOpp;
                break;
            case EREASEARCH_UPGRADE.B_SCATTERING:          //前密集
                allCachedValue[(int)eRU] += 1.0f * aOpp;
                break;
            case EREASEARCH_UPGRADE.B_BACKWARD:            //后增多
                allCachedValue[(int)eRU] += 1.0f * aOpp;
                break;
            case EREASEARCH_UPGRADE.B_LEFT_RIGHT:          //侧增多
                allCachedValue[(int)eRU] += 1.0f * aOpp;
                break;
            case EREASEARCH_UPGRADE.B_FORWARD_3:           //三方增多
                // Overwrites B_FORWARD with 3 regardless of aOpp and of its earlier value, so a
                // B_FORWARD of 5 drops to 3. The B_FORWARD_3 key itself stays at 0.
                allCachedValue[(int)EREASEARCH_UPGRADE.B_FORWARD] = 3.0f;
                break;
            case EREASEARCH_UPGRADE.B_SIDE_4:              //四方增多
                // Sets both keys to exactly 1 regardless of aOpp, so earlier levels above 1 are
                // lost; the B_SIDE_4 key itself is left unchanged.
                allCachedValue[(int)EREASEARCH_UPGRADE.B_BACKWARD] = 1.0f;
                allCachedValue[(int)EREASEARCH_UPGRADE.B_LEFT_RIGHT] = 1.0f;
                break;
            case EREASEARCH_UPGRADE.ADDIT_BSS_UP:          //穿透增加额外伤害
                allCachedValue[(int)eRU] += 1.0f * aOpp;
                break;
            case EREASEARCH_UPGRADE.ADDIT_BURN:            //穿透点燃
                allCachedValue[(int)eRU] += 1.0f * aOpp;
                break;
            case EREASEARCH_UPGRADE.ADDIT_SLOWED:          //穿透减速
                allCachedValue[(int)eRU] += 1.0f * aOpp;
                break;
            case EREASEARCH_UPGRADE.ADDIT_SHOCKED:         //穿透眩晕
                allCachedValue[(int)eRU] += 1.0f * aOpp;
                break;
            case EREASEARCH_UPGRADE.SPEC_SNIPER:           //狙击
            // The four specialisations share one step; each HasX property turns true once its
            // value is above 0.
            case EREASEARCH_UPGRADE.SPEC_LONGRANGE:
            case EREASEARCH_UPGRADE.SPEC_GATLIN:
            case EREASEARCH_UPGRADE.SPEC_SHOTGUN:
                allCachedValue[(int)eRU] += 1.0f * aOpp;
                break;
            // These keys rely on the seeding loop in initCacheValue; a value outside that range
            // makes the += throw KeyNotFoundException.
            case EREASEARCH_UPGRADE.GENIUS_KILL_ADDHP:     //天赋击杀增加生命
            case EREASEARCH_UPGRADE.GENIUS_KILL_ADDSPEED:  //击杀增加移动速度
            case EREASEARCH_UPGRADE.GENIUS_REDBLOOD_ADDSPEED:    //天赋血少时移动速度增加
            case EREASEARCH_UPGRADE.GENIUS_REDBLOOD_ADDDAMAGE:   //血少增加伤害
            case EREASEARCH_UPGRADE.GENIUS_FRENZY_CRIT:    //狂热暴击增加
            case EREASEARCH_UPGRADE.GENIUS_AFFLUENT:       //富裕增加
                allCachedValue[(int)eRU] += 1.0f * aOpp;
                break;
        }
    }

    public float EyeLV { get { return this.Value(EREASEARCH_UPGRADE.EYE); } }
    public float HPUP { get { return this.Value(EREASEARCH_UPGRADE.HP_UP); } }
    public float GEMUP { get { return this.Value(EREASEARCH_UPGRADE.GEM_UP); } }
    public float ArmorUP { get { return this.Value(EREASEARCH_UPGRADE.ARMOR_UP); } }
    public float ExperGainUP { get { return this.Value(EREASEARCH_UPGRADE.EXPR_UP); } }
    /// <summary>
    /// The int casts truncate toward zero, so a stored 2.5 reads as 2.
    /// </summary>
    public int LVUP_AddHP { get { return (int)(this.Value(EREASEARCH_UPGRADE.LVUP_ADDHP)); } }
    public int GiveHP_AddUP { get { return (int)(this.Value(EREASEARCH_UPGRADE.GIVEHP_ADDUP)); } }
    public float HeadShot { get { return this.Value(EREASEARCH_UPGRADE.HEADSHOT); } }
    public float AntiDamage { get { return this.Value(EREASEARCH_UPGRADE.ANTI_DAMAGE); } }
    public float MaxMoveSpeed { get { return this.Value(EREASEARCH_UPGRADE.ADD_MOVESPEED); } }
    public int MaxTwinCounts { get { return (int)(this.Value(EREASEARCH_UPGRADE.TWINING_MAXS)); } }
    public float TwinSpeed { get { return this.Value(EREASEARCH_UPGRADE.TWINING_SPEED); } }
    public float TwinScale { get { return this.Value(EREASEARCH_UPGRADE.TWINING_ZOOMSCALE); } }
    public float Reduction_Arson { get { return this.Value(EREASEARCH_UPGRADE.DMG_ARSON); } }
    public float Reduction_Melees { get { return this.Value(EREASEARCH_UPGRADE.DMG_MELEES); } }
    public float Reduction_Projectile { get { return this.Value(EREASEARCH_UPGRADE.DMG_PROJECTILE); } }
    public int CursesBomb { get { return (int)(this.Value(EREASEARCH_UPGRADE.CURSES_BOMB)); } }
    public int CursesArrow { get { return (int)(this.Value(EREASEARCH_UPGRADE.CURSES_ARROW)); } }
    public float FireInterval { get { return this.Value(EREASEARCH_UPGRADE.B_INTERVAL); } }
    /// <summary>
    /// These flags are true only for positive values; zero or negative levels read as false.
    /// </summary>
    public bool HasBSSUp { get { return this.Value(EREASEARCH_UPGRADE.ADDIT_BSS_UP) > 0; } }
    public bool HasSniper { get { return this.Value(EREASEARCH_UPGRADE.SPEC_SNIPER) > 0; } }
    public bool HasLongRange { get { return this.Value(EREASEARCH_UPGRADE.SPEC_LONGRANGE) > 0; } }
    public bool HasGatlin { get { return this.Value(EREASEARCH_UPGRADE.SPEC_GATLIN) > 0; } }
    public bool HasShotgun { get { return this.Value(EREASEARCH_UPGRADE.SPEC_SHOTGUN) > 0; } }
    public int Genius_KillAddHP { get { return (int)(this.Value(EREASEARCH_UPGRADE.GENIUS_KILL_ADDHP)); } }
    public int Genius_KillAddSpeed { get { return (int)(this.Value(EREASEARCH_UPGRADE.GENIUS_KILL_ADDSPEED)); } }
    public int Genius_RedBlood_AddSpeed { get { return (int)(this.Value(EREASEARCH_UPGRADE.GENIUS_REDBLOOD_ADDSPEED)); } }
    public int Genius_RedBlood_AddDamage { get { return (int)(this.Value(EREASEARCH_UPGRADE.GENIUS_REDBLOOD_ADDDAMAGE)); } }
    public int Genius_Affluent { get { return (int)(this.Value(EREASEARCH_UPGRADE.GENIUS_AFFLUENT)); } }
    public int Genius_FrenzyCrit { get { return (int)(this.Value(EREASEARCH_UPGRADE.GENIUS_FRENZY_CRIT)); } }

}
