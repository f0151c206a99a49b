/*
 * Shared constants for physics, camera, UI timing, limits, gems, teams and game-mode ids. The
 * const values are compiled into the code that uses them, while the static readonly thresholds at
 * the end are read at run time.
 */
using UnityEngine;

//! 全局常量定义
public static class GlobalConst
{
    public const string             GameVers = "1.0.8";
    #region Public or Protected members
    // Physics
    public const float              GRAVITY = 98.1f;            //! 自定义-加速度数值
    public const float              FRICTION = 0.15f;           //! 自定义-摩擦力
    public const float              GROUND_FRICTION = 0.9f;     //! 自定义-地面摩擦力

    // Camera
    public const float              CAMERA_PICKUP_RADIUS = 0.6f;//! 自定义-镜头大小系数(镜头离英雄距离远近)
    public const float              CAMERA_SIZE = 6f;           //! 自定义-镜头大小,默认为6
    public const float              CAMERA_MIN_SIZE = 6f;       //! 自定义-镜头大小,默认为6
    public const float              CAMERA_MAX_SIZE = 12f;      //! 自定义-镜头大小,默认为6
    public const float              CAMERA_INCREASE_SIZE = 0.7f;//! 自定义-镜头递增系数(增加到10时大概拉近摄影机15次)

    // Trail
    public const float              TRAIL_START_WIDTH = 0.5f;

    // UI 设置
    public const float              LERP_COLOR_TIME = 0.05f;    //! 颜色变化所用时间(血条、经验进度等需要)
    public const float              CROSS_COLOR_TIME = 0.08f;   //! 交叉变化事件(多用于多个状态之间变化时使用)
    /// <summary>
    /// HUDHealthBar keeps the blink tween running for this many seconds after the last blink
    /// request.
    /// </summary>
    public const float              HBLINK_COLOR_TIME = 1.5f;   //! 血条闪烁变化时间

    public const float              CROSSFADE_COLOR_TIME = 1.0f;//! 渐变时间
    public const float              CROSSFADE_HEALTH_TIME = 0.2f;//! 扣血渐变时间

    // 其它
    public const int                MAX_LEVELS = 25;            //! 最大级数
    public const int                MAX_REVIVES = 2;            //! 最大复活次数
    public const int                MAX_REASEARCH = 3;          //! 最大研究数量
    public const int                MAX_STARS = 6;              //! 最大星级

    public const float              VISION_RADIUS = 6f;         //! 视野范围
    public const float              VISION_ROT_RADIUS = 6f;     //! 视野范围旋转

    /// <summary>
    /// Value of one dropped gem pickup: GameMode_Survival divides a player's gems by this to count
    /// droppable pickups and deducts this much per pickup.
    /// </summary>
    public const int                GEM_GIVE = 5;               //! 现金价值：5$(1分内损失用)
    /// <summary>
    /// A death drops at most GEM_DROPS + 1 pickups, i.e. 6.
    /// </summary>
    public const int                GEM_DROPS = 5;              //! 掉落现金(1分内损失用)
    public const int                SCORE_GEM = 100;            //! 打工获得";
    public const int                SCORE_BEAN = 10;            //! 自己掉落";
    public const int                SCORE_KILLED = 100;         //! 击杀玩家";

    /// <summary>
    /// Team ids: player 0, enemy 1, neutral 16, the same value as TEAM_MAXSIDES.
    /// </summary>
    public const int                TEAM_MAXSIDES = 16;         //! 最大阵营-16
    public const int                TEAM_ENEMY = 1;             //! 冤家阵营(电脑)
    public const int                TEAM_PLAYER = 0;            //! 玩家阵营
    public const int                TEAM_NEUTRAL = 16;          //! 中立阵营(不作为目标)

    /// <summary>
    /// Game-mode ids, numbered 0 to 3.
    /// </summary>
    public const int                EG_MODE_GUIDE = 0;          //! 新手教学模式
    public const int                EG_MODE_ARENA = 1;          //! 乱斗模式
    public const int                EG_MODE_CONTEND = 2;        //! 争霸模式
    public const int                EG_MODE_SURVIVAL = 3;       //! 生存模式
    #endregion


    #region Variables
    public static readonly float    REQ_SPEED = 1.3f;           //! 判断玩家是否静止(参考原来-0.3f误差太小)
    /// <summary>
    /// HUDHealthBar colors the fill red below 0.3 of max health and yellow below 0.6; a health
    /// change at or below 0.6 also keeps the bar shown.
    /// </summary>
    public static readonly float    HEALTH_LOW_RATE = 0.3f;     //! 判断玩家是否处于低血状态
    public static readonly float    HEALTH_MIDDLE_RATE = 0.6f;  //! 判断玩家是否处于一半血状态
    #endregion
}
