// The ground of a map: floor, walls and obstacles (AObstacle on the wall layer), the navigation grid over them,
// spawn points, way points, and the orthographic camera above.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using static SceneKit;

/// <summary>
/// Static builders for the arena map. BuildGround, BuildWayPoints, BuildCamera and Spawn each
/// create their own objects and share no state. RobotLines only reads the robots already in play.
/// </summary>
public static class ArenaWorld {
    public const int FieldSize = 32;                         // NavigationBuilder cells, centred on the origin
    /// <summary>
    /// Half of the field in world units: 16 for a FieldSize of 32.
    /// </summary>
    const float Half = FieldSize / 2f;

    // obstacles inside the walls: centre x, z and size x, z
    static readonly float[,] Blocks = {
        { -8f, -8f, 4f, 2f }, { 8f, 8f, 4f, 2f }, { -8f, 8f, 2f, 4f }, { 8f, -8f, 2f, 4f },
        { 0f, 6f, 6f, 1f }, { 0f, -6f, 6f, 1f },
    };

    /// <summary>
    /// Each entry's x maps to world x and its y to world z, at ground height 0. Every point lies
    /// within ±11, well inside the walls.
    /// </summary>
    static readonly Vector2[] WayPoints = {
        new Vector2(-11f, -11f), new Vector2(0f, -10f), new Vector2(11f, -11f), new Vector2(-10f, 0f),
        new Vector2(10f, 0f), new Vector2(-11f, 11f), new Vector2(0f, 10f), new Vector2(11f, 11f), new Vector2(0f, 0f),
    };

    public static void BuildGround() {
        GameObject floor = Make("Floor");
        floor.layer = Layers.Floor;
        // The box is 1 high and centred at y -0.5, so its top face lies at y 0. Along x and z it
        // spans -17.5 to 16.5.
        floor.transform.position = new Vector3(-0.5f, -0.5f, -0.5f);
        floor.AddComponent<BoxCollider>().size = new Vector3(FieldSize + 2f, 1f, FieldSize + 2f);

        Transform walls = Make("Walls").transform;
        // edge is 16.5. West spans x -17 to -16 and east spans x 15 to 16, so the open field runs
        // from -16 to 15. South and north do the same along z. Each wall is 35 long, centred on
        // -0.5.
        float edge = Half + 0.5f;
        Wall(walls, "WallWest", -edge, -0.5f, 1f, FieldSize + 3f);
        Wall(walls, "WallEast", edge - 1f, -0.5f, 1f, FieldSize + 3f);
        Wall(walls, "WallSouth", -0.5f, -edge, FieldSize + 3f, 1f);
        Wall(walls, "WallNorth", -0.5f, edge - 1f, FieldSize + 3f, 1f);
        // Blocks has six rows, giving Block0 to Block5. They become the same undamageable wall
        // obstacles as the outer walls.
        for (int i = 0; i < Blocks.GetLength(0); i++) {
            Wall(walls, "Block" + i, Blocks[i, 0], Blocks[i, 1], Blocks[i, 2], Blocks[i, 3]);
        }

        var nav = Make<NavigationBuilder>("NavigationBuilder");
        Set(nav, "fieldWidth", FieldSize);
        Set(nav, "fieldHeight", FieldSize);
        // The cast makes Set receive a boxed LayerMask rather than a boxed int.
        Set(nav, "WallLayers", (LayerMask)Layers.TraceWall);
    }

    /// <summary>
    /// x and z are the centre of the box. sizeX and sizeZ are its full extents.
    /// </summary>
    static void Wall(Transform parent, string name, float x, float z, float sizeX, float sizeZ) {
        var wall = Make<AObstacle>(name, parent);
        wall.gameObject.layer = Layers.Wall;
        wall.transform.position = new Vector3(x, 0.5f, z);
        wall.bCanBeDamaged = false;
        wall.IsWorldGeometry = true;
        wall.IsProjectileTarget = true;
        wall.gameObject.AddComponent<BoxCollider>().size = new Vector3(sizeX, 3f, sizeZ);   // y -1 to 2: across the traces at y 0
    }

    /// <summary>
    /// The point sits on the ground at y 0. It defaults to team 0 and primary, with a radius of 1.
    /// </summary>
    public static SpawnPoint Spawn(Transform parent, float x, float z, int teamID = 0, bool primary = true) {
        var sp = Make<SpawnPoint>("SpawnPoint", parent);
        sp.transform.position = new Vector3(x, 0f, z);
        Set(sp, "isPrimary", primary);
        Set(sp, "teamID", teamID);
        Set(sp, "Radius", 1f);
        return sp;
    }

    public static void BuildWayPoints() {
        Transform parent = Make("WayPoints").transform;
        foreach (Vector2 p in WayPoints) {
            Make<WayPoint>("WayPoint", parent).transform.position = new Vector3(p.x, 0f, p.y);
        }
    }

    /// <summary>
    /// The camera looks straight down from 20 above lookAt's x and z. An orthographic size of 6
    /// shows 12 units vertically. Grayscale starts disabled, and ScreenView reports "(gray)" only
    /// once it is enabled.
    /// </summary>
    public static Camera BuildCamera(Vector3 lookAt) {
        Camera cam = MakeCamera();
        cam.orthographic = true;
        cam.orthographicSize = 6f;
        cam.transform.position = new Vector3(lookAt.x, 20f, lookAt.z);
        cam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        cam.gameObject.AddComponent<SmoothFollow2D>();
        cam.gameObject.AddComponent<Grayscale>().enabled = false;
        return cam;
    }

    /// <summary>
    /// Each index is the goal number that RobotLines passes to IsNotPresent.
    /// </summary>
    static readonly string[] GoalNames = { "idle", "fighting", "exploring", "wandering", "picking up" };

    // The host's `robots` command: a line a robot in play with its difficulty, level, weapon, place, goal and target.
    public static List<string> RobotLines() {
        var lines = new List<string>();
        foreach (AIRobot robot in Object.FindObjectsOfType<AIRobot>()) {
            AAgent pawn = robot.Pawn;
            // Robots without a pawn or a thinker are skipped, so they produce no line.
            if (null == pawn || null == robot.ThinkerPtr) {
                continue;
            }
            // The search starts at the highest goal (4, "picking up") and steps down to the first
            // present one. Goal 0, "idle", is never tested. For example, if goals 4 and 3 are
            // absent but 2 is present, the line shows "exploring".
            int goal = GoalNames.Length - 1;
            while (0 < goal && robot.ThinkerPtr.IsNotPresent(goal)) {
                goal--;
            }
            AAgent target = robot.AnalyzerPtr.LockedTarget;
            // The invariant culture keeps the decimal point as '.'. A pawn with no weapon shows
            // "-". The target suffix appears only when both the target and its controller exist.
            lines.Add(string.Format(CultureInfo.InvariantCulture, "robot {0} {1} Lv{2} {3} at ({4:0.0}, {5:0.0}) {6}{7}",
                robot.PlayerName, robot.AIType, robot.CurrentLevel, null == pawn.CurrWeapon ? "-" : pawn.CurrWeapon.WeaponClass,
                pawn.Location.x, pawn.Location.z, GoalNames[goal],
                null == target || null == target.Controller ? string.Empty : ", target " + target.Controller.PlayerName));
        }
        return lines;
    }
}
