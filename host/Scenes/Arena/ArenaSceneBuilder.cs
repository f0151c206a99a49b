// The match scenes: one for each map of the arena table (its GameMode chosen by the arena's Name) and the tutorial.
// Each holds GameManager + GameMode (+ GameInput_Touch), the HUD, the factories with their pools, the pickup
// builder, the managers, the ground with spawn and way points, and the camera.
using System.Collections.Generic;
using UnityEngine;
using static SceneKit;

public static class ArenaSceneBuilder {
    /// <summary>
    /// Both names build the same tutorial scene. They are checked before the arena table is
    /// searched.
    /// </summary>
    public static readonly string[] TutorialScenes = { "NewGuide", "GameMode_NewGuide" };
    // the contest's second map (DataArena_Tbl): the gem race without teams; its first map is teamed 3v3
    public const string SoloContend = "Arena_Contend_Solo";

    /// <summary>
    /// Returns false when the name matches no tutorial or arena map, or when the arena's Name is
    /// none of the three cases. Contend is teamed for every map except SoloContend.
    /// </summary>
    public static bool TryBuild(string sceneName) {
        if (System.Array.IndexOf(TutorialScenes, sceneName) >= 0) {
            BuildTutorial();
            return true;
        }
        TDataTable_ArenaInfo.TDataElem arena = FindArena(sceneName);
        if (null == arena) {
            return false;
        }
        switch (arena.Name) {
        case "ARENA_FREEALL": BuildArena<GameMode_FreeAll>(arena, GameMode.EG_MODE.ARENA, 8, false); return true;
        case "ARENA_CONTEND": BuildArena<GameMode_Contend>(arena, GameMode.EG_MODE.CONTEND, 6, SoloContend != sceneName.Trim()); return true;
        case "ARENA_SURVIVAL": BuildArena<GameMode_Survival>(arena, GameMode.EG_MODE.SURVIVAL, 8, false); return true;
        }
        return false;
    }

    // The arena whose maps (MapSprites, the scene names) include the scene.
    static TDataTable_ArenaInfo.TDataElem FindArena(string sceneName) {
        // Scans ids 0 to 99, skipping empty entries and entries with no map list. The first arena
        // listing the trimmed name wins.
        for (int id = 0; id < 100; id++) {
            TDataTable_ArenaInfo.TDataElem elem = TDataTable_ArenaInfo.Instance.GetDB(id);
            if (null != elem && null != elem.MapSprites && System.Array.IndexOf(elem.MapSprites, sceneName.Trim()) >= 0) {
                return elem;
            }
        }
        return null;
    }

    /// <summary>
    /// Builds in order: manager and mode, ground, spawns, way points, HUD, factories, drops,
    /// camera. The mode settings are applied before any world object exists.
    /// </summary>
    static void BuildArena<T>(TDataTable_ArenaInfo.TDataElem arena, GameMode.EG_MODE mode, int maxPlayers, bool teamed)
            where T : GameMode_Arena {
        T gameMode = BuildManager<T>(mode, arena.Name);
        Set(gameMode, "arenaType", arena.ID);
        Set(gameMode, "maxPlayers", maxPlayers);
        Set(gameMode, "HasTeamed", teamed);
        Set(gameMode, "AI_InitHighCount", 1);

        ArenaWorld.BuildGround();
        Transform spawns = Make("SpawnPoints").transform;
        if (teamed) {
            // Three spawns per team at z = -4, 0 and 4: team 0 at x = -12 and team 1 at x = 12.
            // That gives six, matching the contend mode's maxPlayers of 6.
            for (int i = -1; i <= 1; i++) {
                ArenaWorld.Spawn(spawns, -12f, 4f * i, 0);
                ArenaWorld.Spawn(spawns, 12f, 4f * i, 1);
            }
        }
        else {
            // Without teams, nine spawns fill the 3x3 grid of x and z values -12, 0 and 12.
            float[] xz = { -12f, 0f, 12f };
            foreach (float x in xz) {
                foreach (float z in xz) {
                    ArenaWorld.Spawn(spawns, x, z);
                }
            }
        }
        ArenaWorld.BuildWayPoints();

        // Only the free-for-all ARENA mode goes without gems. This flag drives both the scoreboard
        // ranking and the gem drops.
        bool usedGems = GameMode.EG_MODE.ARENA != mode;
        ArenaHud.Build(usedGems, teamed);
        BuildFactories();
        BuildDrops(true, usedGems);
        ArenaWorld.BuildCamera(Vector3.zero);
    }

    /// <summary>
    /// Has one spawn at (-6, 0) and a HUD without gems or teams. Drops do not play on start and
    /// include no gems.
    /// </summary>
    static void BuildTutorial() {
        GameMode_NewGuide gameMode = BuildManager<GameMode_NewGuide>(GameMode.EG_MODE.GUIDE, "NEWGUIDE");
        ArenaWorld.BuildGround();
        SpawnPoint start = ArenaWorld.Spawn(Make("SpawnPoints").transform, -6f, 0f);
        ArenaWorld.BuildWayPoints();

        GameHUD hud = ArenaHud.Build(false, false);
        Set(gameMode, "Tuto_SelectWeap", ArenaHud.Hint(hud, "Tuto_SelectWeap", "Pick a weapon"));
        Set(gameMode, "Tuto_MoveRole", ArenaHud.Hint(hud, "Tuto_MoveRole", "Move to the experience bean"));
        Set(gameMode, "Tuto_KillEnemy", ArenaHud.Hint(hud, "Tuto_KillEnemy", "Press fire to beat the enemy"));
        Set(gameMode, "Tuto_KillEnemyJoy", ArenaHud.Hint(hud, "Tuto_KillEnemyJoy", "Aim with the right stick to beat the enemy"));

        BuildFactories();
        BuildDrops(false, false);

        // a bean to walk to, and a soldier that stands still to be beaten
        GameObject bean = Object.Instantiate(GamePrefabs.ExpBean, new Vector3(-6f, 0f, 4f), Quaternion.identity);
        bean.name = "Tuto_ExpBean";
        Built.Add(bean);
        var pickup = bean.GetComponent<APickup>();
        // isDroped is cleared on the tutorial bean.
        Set(pickup, "isDroped", false);
        Set(gameMode, "Tuto_ExpBean", pickup);

        GameObject idiot = Object.Instantiate(GamePrefabs.Soldier, new Vector3(0f, 0f, 2f), Quaternion.identity);
        idiot.name = "Tuto_IdiotAI";
        Built.Add(idiot);
        Set(gameMode, "Tuto_IdiotAI", idiot.GetComponent<AAgent>());

        ArenaWorld.BuildCamera(start.transform.position);
    }

    /// <summary>
    /// The GameMode component sits on the GameManager's own object, with touch input as a child.
    /// The third entry of PrefabPlayers is null.
    /// </summary>
    static T BuildManager<T>(GameMode.EG_MODE mode, string modeName) where T : GameMode {
        var manager = Make<GameManager>("GameManager");
        T gameMode = manager.gameObject.AddComponent<T>();
        Make<GameInput_Touch>("GameInput", manager.transform);
        Set(gameMode, "modeType", mode);
        Set(gameMode, "ModeName", modeName);
        Set(gameMode, "PrefabContainer", Make("Players").transform);
        Set(gameMode, "PrefabPlayers", new[] { GamePrefabs.PlayerController, GamePrefabs.RobotController, null });

        Make<CheatManager>("CheatManager");
        Make<AudioManager>("AudioManager");
        return gameMode;
    }

    /// <summary>
    /// The factories for pawns, weapons, projectiles, dropped pickups and explosions are pooled.
    /// FactoryObjects is not.
    /// </summary>
    static void BuildFactories() {
        var pawns = Pooled<FactoryPawns>("FactoryPawns");
        Set(pawns, "AllBodyClass", new[] {
            new FactoryPawns.TBodyElem { BodyID = PawnPrefabs.SoldierBodyID, BodyClass = GamePrefabs.Soldier },
        });

        Pooled<FactoryWeapons>("FactoryWeapons").AllWeaponClass = GamePrefabs.Weapons;

        var projectiles = Pooled<FactoryProjectiles>("FactoryProjectiles");
        projectiles.TRACE_FLOOR = Layers.TraceFloor;
        // Projectiles trace against floor and wall layers together, unlike the weapons' own
        // TraceBullet mask.
        projectiles.TRACE_BULLET = Layers.TraceFloor | Layers.TraceWall;
        GamePrefabs.Projectiles.AssignTo(projectiles);

        var objects = Make<FactoryObjects>("FactoryObjects");
        Set(objects, "AllObjectClass", GamePrefabs.Objects);

        Pooled<FactoryDroppedPickup>("FactoryDroppedPickup");
        Pooled<ExplosionManager>("ExplosionManager");
    }

    /// <summary>
    /// The SpawnPool is added first, so it is already on the object when the factory component is
    /// added.
    /// </summary>
    static T Pooled<T>(string name) where T : Component {
        GameObject go = Make(name);
        go.AddComponent<PathologicalGames.SpawnPool>();
        return go.AddComponent<T>();
    }

    // Every map holds MapUnits pickups on tiles of the whole grid (DroppedsBuilder.RebuildGrid, as the editor fills
    // AllSpawnTiles). Gem maps also lay gems (the only gems besides those dropped by the dead); laid gems are not
    // refilled (DroppedsBuilder refills types 0 and 1): 36 gems, enough for 100.
    public const int MapUnits = 60;

    /// <summary>
    /// With gems the chances are 0.3 bean, 0.1 health and 0.6 gem, summing to 1.0. Without gems
    /// only 0.4 and 0.1 remain, summing to 0.5.
    /// </summary>
    static void BuildDrops(bool playOnStart, bool gems) {
        var drops = Make<DroppedsBuilder>("DroppedsBuilder");
        Set(drops, "PlayOnStart", playOnStart);
        Set(drops, "RespawnTime", 5f);
        Set(drops, "RespawnCount", 5);
        Set(drops, "TotalSpawnedUnits", MapUnits);
        // The grid is rebuilt after TotalSpawnedUnits is set and before the drop table is
        // assigned.
        drops.RebuildGrid();
        var elems = new List<DroppedsBuilder.TDroppedElem> {
            new DroppedsBuilder.TDroppedElem { PrefabObj = GamePrefabs.ExpBean, TotalChances = gems ? 0.3f : 0.4f },
            new DroppedsBuilder.TDroppedElem { PrefabObj = GamePrefabs.Health, TotalChances = 0.1f },
        };
        if (gems) {
            elems.Add(new DroppedsBuilder.TDroppedElem { PrefabObj = GamePrefabs.Gem, TotalChances = 0.6f });
        }
        Set(drops, "DroppedElems", elems.ToArray());
        // DroppedGEM gets its own gem entry with a chance of 0, separate from the gem entry in
        // DroppedElems.
        Set(drops, "DroppedGEM", new DroppedsBuilder.TDroppedElem { PrefabObj = GamePrefabs.Gem, TotalChances = 0f });
    }
}
