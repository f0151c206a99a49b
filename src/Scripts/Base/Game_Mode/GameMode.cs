/*
 * Runs a match as an abstract base that subclasses complete by supplying spawn points and
 * overriding the do-prefixed hooks. On every physics step, unless AI is paused, it ticks each
 * registered controller and then updates the pawn and projectile managers. InitGame loads data
 * tables, gathers primary spawn points, builds the skin palette and initializes the managers.
 * RestartGame creates the player dictionary and lists, which AddPlayer, FindPlayer, RemovePlayer
 * and the kill bookkeeping all rely on. A player is built by SpawnPlayer, registered by AddPlayer
 * and placed with a pawn by RestartPlayer, then torn down by KickPlayer, RemovePlayer and
 * DespawnPlayer; GameOver collects score, stars, kills and survival time for the HUD while the
 * camera helpers switch between follow and grayscale death views.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using FdUnitySDK;
using DG.Tweening;
using UnityStandardAssets.ImageEffects;

public abstract class GameMode : MonoEnhance
{
    [System.Serializable]
    public class TPlayerInfo
    {
        public AIController Controll;
        /// <summary>
        /// Stays -1 until AddPlayer copies the controller's team.
        /// </summary>
        public int TeamID = -1;
        public int KilledAgents = 0;
    }

    //---

    public enum EG_FACTION
    {
        /// <summary>
        /// Underlying values are PLAYER 0, ROBOT 1 and NEUTRAL 2. They are cast to int and used as
        /// team IDs, as factions and as indices into the three-slot PrefabPlayers array.
        /// </summary>
        PLAYER,
        ROBOT,
        NEUTRAL,
    }

    public enum EG_MODE
    {
        GUIDE,
        ARENA,
        CONTEND,
        SURVIVAL,
    }
    public EG_MODE EGMode { get { return modeType; } }

    //-

    [SerializeField] protected EG_MODE modeType = EG_MODE.ARENA;
    /// <summary>
    /// Created by RestartGame. AddPlayer appends to this list and to RankingList, and RemovePlayer
    /// takes the controller out of both.
    /// </summary>
    public List<AIController> PlayerList { get; protected set; }
    public List<AIController> RankingList { get; protected set; }
    public AIPlayer GPlayer { get; protected set; }
    public bool IsGameOver { get; protected set; }
    public bool IsPauseAI { get; protected set; }
    /// <summary>
    /// Holds -1 when the stored "UsedRndWeapon" preference is negative or missing, otherwise a
    /// value from 0 to 4 set in doInitGame.
    /// </summary>
    public int UsedRndWeapon { get; protected set; }
    public int TotalBegunPlayCount { get; protected set; }
    public int BegunPlayCount { get { return begunPlayCount; } }

    [SerializeField] protected string ModeName;
    [SerializeField] protected Transform PrefabContainer;
    [SerializeField] protected GameObject[] PrefabPlayers = new GameObject[3];
    /// <summary>
    /// Post-incremented in doSpawnPlayer, so each spawned controller gets the next number as its
    /// PlayerID.
    /// </summary>
    protected int PlayerGUID;
    [SerializeField] protected Dictionary<int, TPlayerInfo> PlayerInfos;
    protected List<SpawnPoint> AllSpawnPoss;
    /// <summary>
    /// Index 0 holds the hero color, followed by the colors read from DataManager; getSkinColor
    /// depends on this layout.
    /// </summary>
    protected List< Color > AllSkinColors;
    /// <summary>
    /// Time.time recorded when restartPlayer finishes; survival time at game over is measured from
    /// it.
    /// </summary>
    protected float lastInterval;
    protected bool hasBegunPlay = false;
    protected int begunPlayCount = 0;

    /// <summary>
    /// May return null, in which case RestartPlayer leaves the controller's location and InitSpot
    /// unchanged.
    /// </summary>
    protected abstract SpawnPoint getSpawnPoint(AIController aCtrl);

    //---

    public void FixedUpdate()
    {
        // One flag halts both the controllers and the pawn and projectile managers.
        if (!IsPauseAI)
        {
            // Within each physics step, controllers tick before pawns and projectiles are updated.
            doTickPlayers();
            doTickOthers();
        }
    }

    protected virtual void doTickOthers()
    {
        Singleton<PawnManager>.Instance.UpdateAll(Time.fixedDeltaTime);
        Singleton<ProjectileManager>.Instance.UpdateAll(Time.fixedDeltaTime);
    }

    protected virtual void doTickPlayers()
    {
        float aDeltaTime = Time.fixedDeltaTime;

        // Null entries are skipped, as are controllers whose own IsPauseAI is set.
        for (int i = 0, count = PlayerList.Count; i < count; ++i)
        {
            AIController aCtrl = PlayerList[i];
            if (null != aCtrl)
                if (!aCtrl.IsPauseAI)
                    aCtrl.TickAI(aDeltaTime);
        }
    }

    //----

    public void InitGame()
    {
        doInitGame();
    }

    protected virtual void doInitGame()
    {
        initAllDataTable();
        initAllSpawnPoint();
        initAllSkinColor();
        Singleton<PawnManager>.Instance.Initialize();
        Singleton<ProjectileManager>.Instance.Initialize();

        IsPauseAI = false;
        IsGameOver = false;

        {
            hasBegunPlay = false;
            begunPlayCount = 0;
            TotalBegunPlayCount = PlayerPrefsManager.Instance.TotalBegunPlayCount;

            UsedRndWeapon = -1;

            // Rotates the random weapon through five slots on each init. For example, a stored
            // RndWeapon of 4 gives (4+1)%5 = 0, and a missing value of -1 also gives 0. The result
            // is saved so the next init moves one step further.
            int aRndWeaponOn = PlayerPrefsManager.Instance.GetKeyVal("UsedRndWeapon", -1);
            if (0 <= aRndWeaponOn)
            {
                int aLastRndWeapon = PlayerPrefsManager.Instance.GetKeyVal("RndWeapon", -1);
                UsedRndWeapon = (aLastRndWeapon + 1) % 5;
                PlayerPrefsManager.Instance.SetKeyVal("RndWeapon", UsedRndWeapon);
            }
        }
    }

    protected void initAllSpawnPoint()
    {
        AllSpawnPoss = new List<SpawnPoint>();
        // Only points flagged IsPrimary are kept for later spawning.
        var spawns = FindObjectsOfType<SpawnPoint>();
        foreach (SpawnPoint p in spawns)
        {
            if (p.IsPrimary)
                AllSpawnPoss.Add(p);
        }
    }

    protected void initAllDataTable()
    {
        TDataTable_ArenaInfo.Instance.LoadAllTable();
        TDataTable_FacadeInfo.Instance.LoadAllTable();
        TDataTable_Heros.Instance.LoadAllTable();
        TDataTable_Reasearch.Instance.LoadAllTable();
    }

    protected void initAllSkinColor()
    {
        int aMaxCount = DataManager.Instance.MaxSkinColor();
        // Range with int arguments excludes its maximum, so the offset is between 0 and
        // aMaxCount-1. The indices passed to GetSkinColor therefore run from aOffset to
        // aOffset+aMaxCount-1.
        int aOffset = UnityEngine.Random.Range(0, aMaxCount);
        AllSkinColors = new List<Color>();
        Color aHeroColor = DataManager.Instance.GetPlayerColor();

        // The hero color goes in first so that it sits at index 0, where getSkinColor picks it for
        // the player team.
        AllSkinColors.Add(aHeroColor);
        for (int iSkin = 0; iSkin < aMaxCount; ++iSkin)
        {
            Color aSkinColor = DataManager.Instance.GetSkinColor(iSkin + aOffset);
            AllSkinColors.Add(aSkinColor);
        }
    }

    //----

    public virtual void RestartGame()
    {
        // Replaces all three collections, which drops any player registered before this call.
        IsPauseAI = false;
        IsGameOver = false;
        hasBegunPlay = true;

        PlayerInfos = new Dictionary<int, TPlayerInfo>();
        PlayerList = new List<AIController>();
        RankingList = new List<AIController>();
    }

    public virtual void ShutdownGame()
    {
        Singleton<PawnManager>.Instance.DestroyAll();
        Singleton<ProjectileManager>.Instance.DestroyAll();
    }

    //----

    public void GameRetry()
    {
        IsPauseAI = false;
        IsGameOver = false;
        doGameRetry();
        // Forces a garbage collection once the retry hook has rebuilt the player.
        System.GC.Collect();
    }

    public void GameOver(bool isFailed, bool hasRetry)
    {
        // Makes repeated game-over calls do nothing after the first one has finished.
        if (IsGameOver) return;
        doGameOver(isFailed, hasRetry);
    }

    public virtual int GetGameStars(bool isFailed, int CurrentScore)
    {
        int aGameStar = TDataTable_ArenaInfo.Instance.GetGameStar(ModeName, CurrentScore);
        return aGameStar;
    }

    public virtual int GetGameScore(bool isFailed, ref bool isNewRecord)
    {
        // The best score is stored per ModeName, for example "Arena_BestScore". ScoreComp decides
        // whether the current score beats the stored value, and only then is it written.
        string aPrefKey = ModeName + "_BestScore";
        int aOldValue = PlayerPrefsManager.Instance.GetKeyVal(aPrefKey, 0);
        int aNewValue = GPlayer.ScoreComp.CurrentScore;
        isNewRecord = GPlayer.ScoreComp.IsNewRecord(aOldValue);
        if (isNewRecord)
            PlayerPrefsManager.Instance.SetKeyVal(aPrefKey, aNewValue);
        return aNewValue;
    }

    //---

    protected void doGameOver(bool isFailed, bool hasRetry)
    {
        if (IsGameOver) return;
        doSetDeathCamera();

        // getKilledAgentCount returns the count of the first registered info whose team is 0. It
        // does not add up the whole team.
        int KillAgents = getKilledAgentCount((int)EG_FACTION.PLAYER);

        bool isNewRecord = false;
        int CurrentScore = GetGameScore(isFailed, ref isNewRecord);

        int CurrEarnStars = GetGameStars(isFailed, CurrentScore);

        int CurrentGems = GPlayer.CurrentGems;

        // For example, a Time.time of 95.5 with lastInterval at 20 gives a survival time of 75.5
        // seconds.
        System.TimeSpan CurrSurTime = TimeSpan.FromSeconds(Time.time - lastInterval);

        // Set before the virtual overload runs, so any GameOver call made from there returns
        // early.
        IsGameOver = true;
        doGameOver( isFailed, isNewRecord, 
                    KillAgents, CurrEarnStars, CurrentScore, CurrentGems,
                    CurrSurTime, hasRetry);
    }

    protected virtual void doGameOver(  bool isFailed, bool isNewRecord,
                                        int KillNums, int CurrStars, int CurrScore, int CurrGems,
                                        TimeSpan CurrSurTime, bool hasRetry)
    {
        // The level is read now, so the HUD receives the value from the moment of game over and
        // not from one second later.
        int PlayerLevel = GPlayer.CurrentLevel;
        // Passes 1.0 and the HUD call to doDelayAction and runs the result as a coroutine on this
        // object.
        StartCoroutine(
            doDelayAction(1.0f, () =>
            {
                MonoSingleton<GameHUD>.Instance.DoGameOver( (int)modeType, BegunPlayCount, 
                                                        isFailed, isNewRecord, PlayerLevel, 
                                                        KillNums, CurrStars, CurrScore, 
                                                        CurrGems, CurrSurTime, hasRetry);
            }));
    }

    protected virtual void doGameRetry()
    {
        // Dropped items are respawned and the local player is rebuilt in place of the old one.
        MonoSingleton<DroppedsBuilder>.Instance.RespawnAll();
        RevivePlayer(GPlayer);
    }

    //----

    protected virtual Color getSkinColor(int PlayerID, int TeamID)
    {
        // The neutral team takes the last palette entry and the player team takes the hero color.
        // Every other team cycles through indices 1 to Count-1 by PlayerID. For example, with
        // Count 6 and PlayerID 7, 7 % 5 = 2, so index 3 is used.
        if (GlobalConst.TEAM_NEUTRAL == TeamID) return AllSkinColors[AllSkinColors.Count - 1];
        if ((int)EG_FACTION.PLAYER == TeamID) return AllSkinColors[0];

        int index = PlayerID % (AllSkinColors.Count - 1);
        return AllSkinColors[index + 1];
    }

    //---

    protected int getKilledAgentCount(int TeamID)
    {
        var Cols = PlayerInfos.Values;
        foreach (GameMode.TPlayerInfo aInfo in Cols)
        {
            if (TeamID == aInfo.TeamID)
                return aInfo.KilledAgents;
        }
        return 0;
    }

    public AIController FindPlayer(int PlayerID)
    {
        AIController aCtrl = null;

        GameMode.TPlayerInfo aInfo;
        if (PlayerInfos.TryGetValue(PlayerID, out aInfo))
        {
            aCtrl = aInfo.Controll;
        }

        return aCtrl;
    }

    public void AddPlayer(AIController aPlayer)
    {
        GameMode.TPlayerInfo aInfo;
        // A PlayerID that is already registered is ignored, so a controller appears in each list
        // at most once.
        if (!PlayerInfos.TryGetValue(aPlayer.PlayerID, out aInfo))
        {
            aInfo = new GameMode.TPlayerInfo();
            aInfo.Controll = aPlayer;
            aInfo.TeamID = aPlayer.TeamID;
            aInfo.KilledAgents = 0;

            PlayerInfos.Add(aPlayer.PlayerID, aInfo);
            PlayerList.Add(aPlayer);
            RankingList.Add(aPlayer);
        }
    }

    public void RemovePlayer(AIController aPlayer)
    {
        // 更新Player信息
        GameMode.TPlayerInfo aInfo;
        // A controller that is not registered is ignored, and both lists are left as they are.
        if (!PlayerInfos.TryGetValue(aPlayer.PlayerID, out aInfo))
        {
            return;
        }

        RankingList.Remove(aPlayer);
        PlayerList.Remove(aPlayer);
        PlayerInfos.Remove(aPlayer.PlayerID);
    }

    protected virtual GameObject getPrefabPlayers(int TeamID, EG_FACTION TeamFaction)
    {
        // The base version picks the prefab by faction index alone and does not use TeamID.
        return PrefabPlayers[(int)TeamFaction];
    }

    protected virtual int getPrefabPawns( AIController aCtrl)
    {
        int HeroIndex = 0;
        // The player faction uses the saved hero choice and reports it to analytics. All other
        // factions use hero index 0.
        if ((int)EG_FACTION.PLAYER == aCtrl.TeamFaction)
        {
            HeroIndex = PlayerPrefsManager.Instance.HeroUsed;
            GameAnalyticsReport.Instance.doReport_HeroPlayGame(HeroIndex);
        }

        return HeroIndex;
    }

    protected void doSpawnPlayer(AIController aCtl, int TeamID, int TeamFaction)
    {
        // Passing false to SetParent keeps the prefab's local position, rotation and scale under
        // the new parent.
        Transform aParent = null == PrefabContainer ? transform : PrefabContainer;
        aCtl.transform.SetParent(aParent, false);
        aCtl.TeamID = TeamID;
        aCtl.TeamFaction = TeamFaction;
        aCtl.PlayerID = PlayerGUID++;
        aCtl.PlayerColor = getSkinColor( aCtl.PlayerID, TeamID);

        AIPlayer aPlay = aCtl as AIPlayer;
        if ( null != aPlay)
        {
            string PlayerName = aPlay.PlayerName;
            // Locally controlled players take the saved player name and all others get a random AI
            // name. Controllers that are not AIPlayer keep whatever name they already had.
            if (!aCtl.IsLocalControll)
            {
                PlayerName = DataManager.Instance.RandomAIName();
            }
            else
            {
                PlayerName = PlayerPrefsManager.Instance.PlayerName;
            }
            aPlay.PlayerName = PlayerName;
        }
    }

    public AIController SpawnPlayer(int TeamID, int TeamFaction)
    {
        GameObject aPrefab = getPrefabPlayers(TeamID, (EG_FACTION)TeamFaction);
        // Instantiated at the origin; RestartPlayer later moves it to a spawn point.
        GameObject aPlayerObj = Instantiate(aPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        if (null != aPlayerObj)
        {
            aPlayerObj.SetActive(true);
            AIController aCtl = aPlayerObj.GetComponent<AIController>();
            if (null != aCtl)
            {
                doSpawnPlayer(aCtl, TeamID, TeamFaction);
            }
            // May return null when the prefab has no AIController, in which case doSpawnPlayer is
            // skipped.
            return aCtl;
        }
        return null;
    }

    public void DespawnPlayer(AIController aCtrl)
    {
        Destroy(aCtrl.gameObject);
    }

    public void RestartPlayer(AIController aCtrl)
    {
        SpawnPoint spawn = getSpawnPoint(aCtrl);

        if (null != spawn)
        {
            aCtrl.Location = spawn.GetSpawnPos();
            aCtrl.InitSpot = spawn.Location;
        }
        // The broadcast comes after the pawn has been spawned and possessed. DONT_REQUIRE_LISTENER
        // allows the broadcast to go out even when nothing is listening.
        doRestartPlayer(aCtrl);
        Messenger<AIController>.Broadcast(MessageTypes.PlayerRestart, aCtrl, MessengerMode.DONT_REQUIRE_LISTENER);
    }

    public void KickPlayer(AIController aCtrl)
    {
        // Broadcast before teardown, so listeners still see the controller with its pawn.
        Messenger<AIController>.Broadcast(MessageTypes.PlayerKick, aCtrl, MessengerMode.DONT_REQUIRE_LISTENER);
        doKickPlayer(aCtrl);
    }

    public void RevivePlayer( AIController aCtrl)
    {
        // Works on GPlayer through restartPlayer, which replaces that controller with a newly
        // spawned one.
        restartPlayer();
        //-
        setCameraPosition();
        doSetInitCamera();
    }

    protected AAgent spawnDefaultPawnFor(AIController aCtrl)
    {
        int prefabID = getPrefabPawns(aCtrl);
        // The hero index selects the data row, and its BodyID is passed along with that index to
        // PawnManager.
        TDataTable_Heros.TDataElem aElem = TDataTable_Heros.Instance.GetDB(prefabID);

        AAgent aPawn = Singleton<PawnManager>.Instance.Spawn(prefabID, aElem.BodyID, aCtrl.Location, aCtrl.Rotation) as AAgent;
        if (null != aPawn)
        {
            // The pawn is reset and possessed only when PawnManager returns an AAgent.
            aPawn.Respawn();
            aCtrl.Possess(aPawn);
        }
        return aPawn;
    }

    protected virtual void doRestartPlayer(AIController aCtrl)
    {
        aCtrl.Respawn();

        {
            // Paired with the unsubscribe in doKickPlayer, so each restart and kick cycle adds one
            // handler and then removes it.
            aCtrl.OnNotify_AgentDied += OnAgentDied;
        }
        spawnDefaultPawnFor(aCtrl);
    }

    protected virtual void doKickPlayer(AIController aCtrl)
    {
        AAgent pawn = aCtrl.Pawn;
        if (null != pawn)
        {
            aCtrl.UnPossess();
            // The pawn is deactivated before it is handed back to PawnManager.
            pawn.gameObject.SetActive(false);
            Singleton<PawnManager>.Instance.Destroyed(pawn);
        }
        aCtrl.UnPossess();

        {
            aCtrl.OnNotify_AgentDied -= OnAgentDied;
        }
        aCtrl.Despawned();
    }

    protected virtual void OnAgentDied(AAgent aAgent, AIController aiKiller)
    {
        GameMode.TPlayerInfo aInfo;
        if ( null != aiKiller && PlayerInfos.TryGetValue(aiKiller.PlayerID, out aInfo))
        {
            // Only a killer that is not null and is registered is credited with the kill.
            aInfo.KilledAgents++;
            PlayerInfos[aiKiller.PlayerID] = aInfo;
        }
    }

    protected void doPlayer_InfoByLosted(AIPlayer aCtrl)
    {
        if (null != aCtrl)
        {
            string aMessage = XLocalization.Get("PlayerLosted");
            // Builds rich text: the name in bold brackets, colored with the player's hex color,
            // followed by the localized message.
            aMessage = "<b>[ <color=#" + ColorExtensions.ToHex(aCtrl.PlayerColor) + ">" + aCtrl.PlayerName + "</color> ]</b> " + aMessage;
            Messenger<string, bool>.Broadcast(MessageTypes.InfoText, aMessage, false);
        }
    }

    //---

    protected virtual void restartPlayer()
    {
        if (null != GPlayer)
        {
            // Teardown order is kick (broadcast, unpossess, unsubscribe), then unregister, then
            // destroy the GameObject.
            KickPlayer(GPlayer);
            RemovePlayer(GPlayer);
            DespawnPlayer(GPlayer);
        }

        // The team and the faction are both PLAYER, which is 0, so the palette gives the hero
        // color and the prefab comes from slot 0.
        AIController aCtrl = SpawnPlayer((int)EG_FACTION.PLAYER, (int)EG_FACTION.PLAYER);
        if (null != aCtrl)
        {
            GPlayer = aCtrl as AIPlayer;
            AddPlayer(GPlayer);
            RestartPlayer(GPlayer);

            if (null != GPlayer.Pawn)
            {
                // Turns the new pawn to face Vector3.back.
                GPlayer.Pawn.RotateTowards(Vector3.back, true);
            }
        }

        // Resets the start point of the survival timer.
        lastInterval = Time.time;
    }

    //----

    protected void setCameraGray(bool isEnable)
    {
        Grayscale gray = Camera.main.GetComponent<Grayscale>();
        if (null != gray)
        {
            gray.enabled = isEnable;
        }
    }

    protected void setCameraFollow(bool isEnable)
    {
        if (null != Camera.main)
        {
            SmoothFollow2D follow = Camera.main.GetComponent<SmoothFollow2D>();

            if (null != follow)
            {
                follow.enabled = isEnable;
                // The target is cleared when following is turned off.
                follow.target = isEnable ? GPlayer.transform : null;
            }
        }
    }

    protected void setCameraPosition()
    {
        if (null != Camera.main)
        {
            SmoothFollow2D follow = Camera.main.GetComponent<SmoothFollow2D>();

            if (null != GPlayer && null != follow)
            {
                Vector3 v3Camera = Camera.main.transform.position;
                Vector3 v3Player = GPlayer.Location;

                // Only x and z are copied, so the camera keeps its own height.
                v3Camera.x = v3Player.x;
                v3Camera.z = v3Player.z;
                Camera.main.transform.position = v3Camera;
            }
        }
    }

    protected void doSetInitCamera()
    {
        MonoSingleton<GameManager>.Instance.SetInputEnable(true);
        setCameraGray(false);
        setCameraFollow(true);
        // DOTween eases the orthographic size back to CAMERA_SIZE over half a second.
        Camera.main.DOOrthoSize(GlobalConst.CAMERA_SIZE, 0.5f);
    }

    protected void doSetDeathCamera()
    {
        MonoSingleton<GameManager>.Instance.SetInputEnable(false);
        setCameraGray(true);
        setCameraFollow(false);

        float CurrSize = Camera.main.orthographicSize;
        // Zooms out by two units from the current size over half a second, after input is turned
        // off and grayscale is turned on.
        Camera.main.DOOrthoSize(CurrSize + 2.0f, 0.5f);
    }

    protected void doSetGameOverCamera()
    {
        MonoSingleton<GameManager>.Instance.SetInputEnable(false);
        setCameraGray(true);
        setCameraFollow(false);
        
        float CurrSize = Camera.main.orthographicSize;
        // Repeats the death-camera steps: input off, grayscale on, follow off and a two-unit zoom
        // out.
        Camera.main.DOOrthoSize(CurrSize + 2.0f, 0.5f);
    }
}
