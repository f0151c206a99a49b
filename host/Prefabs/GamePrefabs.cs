// The match prefabs, built once (assets outlive scene loads) and shared by every arena scene.
using UnityEngine;

/// <summary>
/// Builds every match prefab together the first time any getter runs. The soldier field doubles as
/// the built flag, so later getters return at once from Build. Because prefabs are stored in static
/// fields, every arena scene shares the same objects.
/// </summary>
public static class GamePrefabs {
    static GameObject soldier, playerController, robotController, expBean, health, gem;
    static GameObject[] weapons;
    static ProjectilePrefabs projectiles;
    static FactoryObjects.TObjectElem[] objects;

    public static GameObject Soldier { get { Build(); return soldier; } }
    public static GameObject PlayerController { get { Build(); return playerController; } }
    public static GameObject RobotController { get { Build(); return robotController; } }
    public static GameObject ExpBean { get { Build(); return expBean; } }
    public static GameObject Health { get { Build(); return health; } }
    public static GameObject Gem { get { Build(); return gem; } }
    // FactoryWeapons.AllWeaponClass: index = WeaponID (0 gloves, 1 throw, 2 guns, 3 bows, 4 staffs)
    public static GameObject[] Weapons { get { Build(); return weapons; } }
    public static ProjectilePrefabs Projectiles { get { Build(); return projectiles; } }
    public static FactoryObjects.TObjectElem[] Objects { get { Build(); return objects; } }

    static void Build() {
        if (null != soldier) {
            return;
        }
        // The projectile set is built first because the soldier's death effect, the weapons and
        // the buff and companion objects all take pieces of it.
        projectiles = new ProjectilePrefabs();
        soldier = PawnPrefabs.Soldier(projectiles.DeathEffect);
        playerController = ControllerPrefabs.Player();
        robotController = ControllerPrefabs.Robot();
        expBean = PickupPrefabs.ExpBean();
        health = PickupPrefabs.Health();
        gem = PickupPrefabs.Gem();
        weapons = WeaponPrefabs.All(projectiles);
        objects = ObjectPrefabs.All(projectiles);
    }
}
