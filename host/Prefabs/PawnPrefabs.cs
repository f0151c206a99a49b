// The pawn body prefab (FactoryPawns.AllBodyClass, BodyID 1): an ASoldier that moves on its root and turns its
// "Rotation" child (which carries the weapon socket), with buffs, inventory, lock marker, health bar and ammo clips.
using UnityEngine;
using UnityEngine.UI;
using static PrefabKit;

/// <summary>
/// Builds the soldier pawn prefab. The root carries ASoldier, a capsule, a rigidbody and movement,
/// so the whole body moves there. The Rotation child holds the skin and the weapon socket, so
/// turning it turns the look and the gun. An info canvas above the body holds the health bar and
/// the ammo clips. Parts are wired into scripts by field name through SceneKit.Set. The lock
/// marker, indicator, landed point and clips start inactive, and the Still tweens start disabled.
/// </summary>
public static class PawnPrefabs {
    public const int SoldierBodyID = 1;

    public static GameObject Soldier(GameObject deathEffect) {
        GameObject go = Root("Pawn_Soldier", Layers.Pawn);
        Transform root = go.transform;
        ASoldier soldier = go.AddComponent<ASoldier>();
        soldier.bCanBeDamaged = true;
        soldier.IsProjectileTarget = true;
        soldier.IsWorldGeometry = false;
        // upright, around the ground plane the traces run on (y 0) and the height the muzzles fire at (y 0.5)
        var capsule = go.AddComponent<CapsuleCollider>();
        // Radius 0.5, height 2, centred at y 0.5: the capsule spans y -0.5 to 1.5, covering both
        // the trace plane at y 0 and the muzzle height at y 0.5.
        capsule.radius = 0.5f;
        capsule.height = 2f;
        capsule.center = new Vector3(0f, 0.5f, 0f);
        go.AddComponent<Rigidbody>();   // a moving body (AAgent switches its gravity): walls and other pawns stop it
        go.AddComponent<CharacterMovementComponent>();

        // the lock marker shown on the local player's target
        var locked = go.AddComponent<LockedComponent>();
        GameObject marker = Inactive(Child(root, "Locked"));
        Set(locked, "TSLocked", Still(marker.AddComponent<TweenScale>()));
        Set(locked, "TALocked", Still(marker.AddComponent<TweenAlpha>()));

        var rotation = Child<RotationComponent>(root, "Rotation");
        Set(rotation, "MaxRotationSpeed", 15f);
        GameObject skin = Child(rotation.transform, "Skin");
        GameObject indicator = Inactive(Child(skin.transform, "Indicator"));
        GameObject corners = Child(skin.transform, "Corners");
        Transform facade = Child(skin.transform, "Facade").transform;
        // The socket sits at y 0.5, the muzzle height. As a child of Rotation, it turns with the
        // pawn's aim rather than with the root.
        Transform socket = Child(rotation.transform, "WeaponSocket", 0f, 0.5f, 0f).transform;
        GameObject landed = Inactive(Child(root, "LandedPoint"));

        Child<BuffsComponent>(root, "Buffs");
        Child<InventorysComponent>(root, "Inventorys");

        Set(soldier, "SkinInfos", new AAgent.TSkinInfo {
            Socket = skin, MaskColor = Color.white, Facade = facade, Corners = corners, Indicator = indicator,
        });
        Set(soldier, "DeathInfo", new AAgent.TDeathInfo { Effect = deathEffect });
        Set(soldier, "WeaponInfo", new AAgent.TWeaponInfo { Socket = socket });
        Set(soldier, "BaseInfo", new AAgent.TBaseInfo { FOV = 60f, Vision = 8, GiveExpers = 10 });
        Set(soldier, "LandedPoint", landed);

        // y 1.5 is the top of the capsule, so the bar and the clips float just above the body.
        GameObject canvas = Child(root, "InfoCanvas", 0f, 1.5f, 0f);
        Set(soldier, "InfoCanvas", canvas);
        Set(soldier, "healthBar", HealthBar(canvas.transform));
        Set(soldier, "magAmmo", MagAmmo(canvas.transform));
        return go;
    }

    static HUDHealthBar HealthBar(Transform parent) {
        GameObject go = Child(parent, "HealthBar");
        go.AddComponent<Slider>();
        HUDHealthBar bar = go.AddComponent<HUDHealthBar>();
        Set(bar, "TeamName", Child<Text>(go.transform, "TeamName", 0f, 0.4f, 0f));
        Set(bar, "BackwardBG", SceneKit.Quiet(Child<Image>(go.transform, "BackwardBG")));
        Set(bar, "ForwardBG", SceneKit.Quiet(Child<Image>(go.transform, "ForwardBG")));
        GameObject fillArea = Child(go.transform, "FillArea");
        Set(bar, "FillAreaBG", fillArea);
        GameObject fill = Child(fillArea.transform, "Fill");
        SceneKit.Quiet(fill.AddComponent<Image>());
        // The fill's alpha tween ping-pongs and stays enabled, unlike the tweens passed through
        // Still.
        fill.AddComponent<TweenAlpha>().style = UITweener.Style.PingPong;
        // one border a 100 health (the index is ceil(MaxHealth / 100)); the art is absent
        Set(bar, "BorderBGS", new Sprite[64]);
        return bar;
    }

    /// <summary>
    /// Each clip lists the weapon type names it serves in bindWeapType. Passing the bomber clip to
    /// Charger, which takes a HUDMagClip_Charge, requires HUDMagClip_Bomber to derive from it. The
    /// bomber therefore gets both a charger and ammo slots, the revolver only slots, and the charge
    /// clip only a charger.
    /// </summary>
    static HUDMagAmmo MagAmmo(Transform parent) {
        GameObject go = Child(parent, "MagAmmo", 0f, -0.3f, 0f);
        HUDMagAmmo mag = go.AddComponent<HUDMagAmmo>();

        HUDMagClip_Revolver revolver = Inactive(Child(go.transform, "Clip_Revolver")).AddComponent<HUDMagClip_Revolver>();
        Set(revolver, "bindWeapType", new[] { "guns" });
        AmmoSlots(revolver, Color.yellow);

        HUDMagClip_Bomber bomber = Inactive(Child(go.transform, "Clip_Bomber")).AddComponent<HUDMagClip_Bomber>();
        Set(bomber, "bindWeapType", new[] { "throw" });
        Charger(bomber);
        AmmoSlots(bomber, Color.red);

        HUDMagClip_Charge charge = Inactive(Child(go.transform, "Clip_Charge")).AddComponent<HUDMagClip_Charge>();
        Set(charge, "bindWeapType", new[] { "bows", "staffs" });
        Charger(charge);

        Set(mag, "WeaponClip", new HUDMagClip_Base[] { revolver, bomber, charge });
        return mag;
    }

    /// <summary>
    /// Hands the clip its inactive image template, its Ammos parent (a ScreenSlots) and the colour
    /// to use as ActiveColor.
    /// </summary>
    static void AmmoSlots(HUDMagClip_Base clip, Color active) {
        Transform slots = Child<ScreenSlots>(clip.transform, "Ammos").transform;
        GameObject template = Inactive(Child(clip.transform, "AmmoTemplate"));
        SceneKit.Quiet(template.AddComponent<Image>());
        Set(clip, "AmmoTemplate", template);
        Set(clip, "AmmoParent", slots);
        Set(clip, "ActiveColor", active);
    }

    static void Charger(HUDMagClip_Charge clip) {
        GameObject go = Child(clip.transform, "Charger");
        Set(clip, "SCharger", go.AddComponent<Slider>());
        Set(clip, "TACharger", Still(go.AddComponent<TweenAlpha>()));
    }

    /// <summary>
    /// Disables a tween so that it stays still until something enables it.
    /// </summary>
    static T Still<T>(T tween) where T : UITweener {
        tween.enabled = false;
        return tween;
    }
}
