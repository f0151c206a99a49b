// The pickups FactoryDroppedPickup spawns (DroppedsBuilder's exp bean and health potion, the dropped gem):
// a trigger a pawn walks into, with its body and bobbing tween.
using UnityEngine;
using static PrefabKit;

public static class PickupPrefabs {
    public static GameObject ExpBean() {
        return Build<APickup_ExpBean>("Pickup_ExpBean");
    }

    public static GameObject Health() {
        return Build<APickup_Health>("Pickup_Health");
    }

    public static GameObject Gem() {
        return Build<APickup_Gems>("Pickup_Gem");
    }

    static GameObject Build<T>(string name) where T : APickup {
        GameObject go = Root(name, Layers.Pickup);
        T pickup = go.AddComponent<T>();
        Sphere(go, 0.4f, true, 0.3f);
        GameObject body = Child(go.transform, "Body", 0f, 0.5f, 0f);
        var bob = body.AddComponent<TweenScale>();
        bob.style = UITweener.Style.PingPong;
        Set(pickup, "BodyGO", body);
        Set(pickup, "BodyScale", bob);
        return go;
    }
}
