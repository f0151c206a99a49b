// Building blocks of the prefabs (assets that the factories, pools and game modes clone) and the layers they use.
using UnityEngine;

public static class Layers {
    public const int Floor = 8;
    public const int Wall = 9;
    public const int Pawn = 10;
    public const int Projectile = 11;
    public const int Pickup = 12;
    public const int Vision = 13;

    // what bullets, melee sweeps and explosions hit, and what a line of sight stops at
    public const int TraceBullet = (1 << Wall) | (1 << Pawn);
    public const int TraceFloor = 1 << Floor;
    public const int TraceWall = 1 << Wall;
    public const int TraceProjectile = 1 << Projectile;
}

public static class PrefabKit {
    // A new prefab root: an asset that never runs, cloned by Instantiate and the pools.
    public static GameObject Root(string name, int layer = 0) {
        GameObject go = Engine.AsPrefab(new GameObject(name));
        go.layer = layer;
        return go;
    }

    public static T Root<T>(string name, int layer = 0) where T : Component {
        return Root(name, layer).AddComponent<T>();
    }

    public static GameObject Child(Transform parent, string name, float x = 0f, float y = 0f, float z = 0f) {
        var go = new GameObject(name);
        go.layer = parent.gameObject.layer;
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    public static T Child<T>(Transform parent, string name, float x = 0f, float y = 0f, float z = 0f) where T : Component {
        return Child(parent, name, x, y, z).AddComponent<T>();
    }

    public static GameObject Inactive(GameObject go) {
        go.SetActive(false);
        return go;
    }

    public static SphereCollider Sphere(GameObject go, float radius, bool trigger, float centerY = 0f) {
        var col = go.AddComponent<SphereCollider>();
        col.radius = radius;
        col.center = new Vector3(0f, centerY, 0f);
        col.isTrigger = trigger;
        return col;
    }

    public static BoxCollider Box(GameObject go, Vector3 size, bool trigger) {
        var col = go.AddComponent<BoxCollider>();
        col.size = size;
        col.isTrigger = trigger;
        return col;
    }

    // A kinematic body: trigger pairs are reported and nothing is pushed.
    public static Rigidbody Kinematic(GameObject go) {
        var body = go.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.useGravity = false;
        return body;
    }

    public static void Set(object target, string field, object value) {
        SceneKit.Set(target, field, value);
    }
}
