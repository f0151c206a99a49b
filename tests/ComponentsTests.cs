using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Weapons;
using Xunit;

// The scene components of issue 9, each in its sandbox scene, driven through the frame loop.
public class ComponentsTests {
    static HostSession Open(string scene) {
        var game = Play.Session();
        game.Start(scene);
        return game;
    }

    static void Walk(AActor actor, float x) {
        actor.transform.position = new Vector3(x, 0f, 0f);
    }

    [Fact]
    public void CapturePoint_TakenAfterInfluenceTimeAndLostWhenLeft() {
        var game = Open("Sandbox_Capture");
        var point = game.Find<Capture_Flag>();
        var soldier = game.FindGameObject("SoldierA").GetComponent<AActor>();
        soldier.TeamID = 1;
        soldier.PlayerColor = Color.red;
        var influence = game.FindGameObject("Influence1").GetComponent<Slider>();

        Walk(soldier, 0f);
        Engine.Run(1f);
        Assert.InRange(influence.value, 0.8f, 1.2f);
        Assert.Equal(-1, point.CapturedTeamID);
        Engine.Run(1.1f);
        Assert.Equal(1, point.CapturedTeamID);
        Assert.Equal(Color.red, game.FindGameObject("Influence0/Fill").GetComponent<Image>().color);

        Walk(soldier, 6f);
        Engine.Run(1f);
        Assert.Equal(1, point.CapturedTeamID);
        Engine.Run(1.1f);
        Assert.Equal(-1, point.CapturedTeamID);
        Play.NoExceptions();
    }

    [Fact]
    public void Volume_RaisesEnterStayAndLeave() {
        var game = Open("Sandbox_Volume");
        var volume = game.Find<AVolume>();
        var soldier = game.FindGameObject("Soldier").GetComponent<AActor>();
        var events = new List<string>();
        volume.OnNotify_OnEnter += a => events.Add("enter " + a.name);
        volume.OnNotify_OnStay += a => events.Add("stay");
        volume.OnNotify_OnLeave += a => events.Add("leave " + a.name);

        Walk(soldier, 1f);
        Engine.Run(1f);
        Walk(soldier, 6f);
        Engine.Run(2);
        Assert.Equal("enter Soldier", events[0]);
        Assert.InRange(events.FindAll(e => e == "stay").Count, 4, 6);
        Assert.Equal("leave Soldier", events[events.Count - 1]);
        Assert.Empty(volume.AllVision);
        Play.NoExceptions();
    }

    [Fact]
    public void Steering_ArrivesAtTheGoalAndSlowsDown() {
        var game = Open("Sandbox_Steering");
        var move = game.Find<SteeringMovementComponent>();

        Engine.Run(1f);
        Assert.InRange(move.Velocity.x, 2.5f, 3.01f);
        Engine.Run(5f);
        Assert.InRange(move.Location.x, 5.9f, 6.05f);
        Assert.True(move.Velocity.magnitude < 0.2f);
        Play.NoExceptions();
    }

    [Fact]
    public void Spring_FollowerLagsThenKeepsItsWorldOffset() {
        var game = Open("Sandbox_Spring");
        Transform leader = game.FindGameObject("Leader").transform;
        Transform follower = game.FindGameObject("Follower").transform;

        leader.position = new Vector3(4f, 0f, 0f);
        leader.rotation = Quaternion.Euler(0f, 90f, 0f);
        Engine.Step();
        Assert.InRange(follower.position.x, 0.5f, 3.5f);
        Engine.Run(1f);
        Assert.True((follower.position - new Vector3(4f, 0f, -2f)).magnitude < 0.01f);
        Assert.True(Quaternion.Angle(follower.rotation, leader.rotation) < 1f);
        Play.NoExceptions();
    }

    [Fact]
    public void SniperLine_WidensOnZoomInThenNarrowsAndHidesOnZoomOut() {
        var game = Open("Sandbox_Sniper");
        var sniper = game.Find<Trajectory_Sniper>();
        var line = game.Find<LineRenderer>();
        sniper.SetPosition(Vector3.zero, new Vector3(10f, 0f, 0f));
        Assert.Equal(new Vector3(10f, 2f, 0f), ((Vector3[])SceneKit.Get(line, "m_Positions"))[1]);

        sniper.PlayZoomIn(1f);
        Engine.Run(0.5f);
        Assert.InRange(line.startWidth, 0.07f, 0.08f);
        Engine.Run(0.6f);
        Assert.True(line.enabled);
        Assert.InRange(line.startWidth, 0.095f, 0.1f);

        sniper.PlayZoomOut();
        Engine.Run(0.25f);
        Assert.InRange(line.startWidth, 0.09f, 0.1f);
        Engine.Run(0.3f);
        Assert.False(line.enabled);
        Play.NoExceptions();
    }

    [Fact]
    public void Obstacle_DamagedOnlyWhenItCanBeAndBlocksSight() {
        var game = Open("Sandbox_Obstacle");
        var crate = game.FindGameObject("Crate").GetComponent<AObstacle>();
        var wall = game.FindGameObject("Wall").GetComponent<AObstacle>();

        RaycastHit hit;
        Assert.True(CollisionUtility.CheckLineOfSight(out hit, new Vector3(-5f, 0.5f, 0f), new Vector3(5f, 0.5f, 0f), Layers.TraceWall));
        Assert.Same(crate.transform, hit.transform);

        AActor killed = null;
        crate.OnNotify_EvtDied += (target, killer) => killed = target;
        crate.TakeDamage(400, null, Vector3.zero, Vector3.zero);
        Assert.Equal(600, crate.Health);
        crate.TakeDamage(700, null, Vector3.zero, Vector3.zero);
        Assert.Same(crate, killed);
        wall.TakeDamage(400, null, Vector3.zero, Vector3.zero);
        Assert.Equal(1000, wall.Health);
        Play.NoExceptions();
    }
}
