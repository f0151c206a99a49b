// The controller prefabs the game modes spawn (GameMode.PrefabPlayers): [0] the local player, [1] a robot.
// Each holds its AI parameters, the money/score/level/research components and a Trigger_Vision child (the pickups it sees).
using UnityEngine;
using static PrefabKit;

public static class ControllerPrefabs {
    public static GameObject Player() {
        return Build<AIPlayer>("PlayerController", true);
    }

    public static GameObject Robot() {
        return Build<AIRobot>("RobotController", false);
    }

    static GameObject Build<T>(string name, bool isLocal) where T : AIPlayer {
        GameObject go = Root(name);
        T ctrl = go.AddComponent<T>();
        Set(ctrl, "isLocalControl", isLocal);

        // TimerRegulator rates (updates a second); Robot_Parameter adds the robot's AI type on top. Thinking runs the
        // goals, whose walk edges end within 0.1 of the point or 0.1 s late: at 3 units a second that takes 15+ a second.
        var param = go.AddComponent<Robot_Parameter>();
        param.Think = new Robot_Parameter.TTimeElem { TimeR = 15 };
        param.Vision = new Robot_Parameter.TTimeElem { TimeR = 5 };
        param.Arbitration = new Robot_Parameter.TTimeElem { TimeR = 2 };

        go.AddComponent<MoneyComponent>();
        go.AddComponent<ScoreComponent>();
        go.AddComponent<UpgradeComponent>();
        go.AddComponent<ReasearchComponent>();
        go.AddComponent<TeamInfoComponent>();

        GameObject vision = Child(go.transform, "Trigger_Vision");
        vision.layer = Layers.Vision;
        vision.AddComponent<Trigger_Vision>();
        Sphere(vision, 6f, true);
        Kinematic(vision);
        return go;
    }
}
