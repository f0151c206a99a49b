using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Buffs, companions, pickups and cheats, in an arena whose robots stand still (their AI paused).
public class BuffsTests {
    static AIPlayer Me { get { return GameManager.Instance.GPlayer; } }

    // robots: those still at level 1 (without research), unarmoured first
    static HostSession Arena(string scene, out List<AIRobot> robots) {
        var game = Play.Session();
        game.Start(scene);
        // Only robots with a pawn take part, so the later Pawn reads need no null check.
        robots = Object.FindObjectsOfType<AIRobot>().Where(r => null != r.Pawn).ToList();
        foreach (var r in robots) {
            // Paused robots neither move nor shoot, so the only damage in a test is the damage it
            // deals itself.
            r.IsPauseAI = true;
        }
        robots = robots.Where(r => 1 == r.UpgradeComp.CurrentLevel)
            .OrderBy(r => TDataTable_Heros.Instance.GetDB(r.Pawn.PawnID).Armor).ToList();
        // The weapon cards show a second into the match, so "card 0" has something to pick.
        game.Execute("wait 1");
        game.Execute("card 0");
        return game;
    }

    // a hit of the attacker's weapon, as its projectile deals it (the research's on-hit add-on included)
    static void Hit(AAgent victim, AAgent by, int damage) {
        victim.TakeDamage(damage, by, Vector3.zero, Vector3.zero, WeaponHelper.CombDamageType(by.CurrWeapon.FireComp));
    }

    /// <summary>
    /// Returns the distance covered. 25 frames are 0.5 s at 0.02 s a frame, so an unhindered
    /// soldier at 3 units a second covers 1.5.
    /// </summary>
    static float Walk(HostSession game, float x, float z, int frames = 25) {
        Vector3 from = Me.Pawn.Location;
        game.Execute("move " + x + " " + z + " " + frames);
        return (Me.Pawn.Location - from).magnitude;
    }

    [Fact]
    public void Buffs_SpawnShieldThenSlowFreezeAndBurn_EachForItsTime() {
        var game = Arena("Arena_FreeAll", out var robots);
        var me = Me.Pawn;
        AAgent foe = robots[0].Pawn, other = robots[1].Pawn;

        // This is still inside the spawn shield, so the hit takes nothing and health stays at its
        // full 300.
        Hit(me, foe, 50);
        Assert.True(me.IsInvincible);
        Assert.Equal(300, me.Health);
        game.Execute("wait 3");
        Assert.False(me.IsInvincible);
        Assert.Null(me.BuffsComp.GetBuff_Invincible());

        // slowed: half speed for 3 s, each further hit adds 0.5 s up to 5 s
        robots[0].DoResearch((int)EREASEARCH_UPGRADE.ADDIT_SLOWED);
        // Six hits give 3 s plus 5 x 0.5 s, which is 5.5 s, capped at 5.
        for (int i = 0; i < 6; i++) {
            Hit(me, foe, 10);
        }
        Assert.Equal(5f, me.BuffsComp.GetBuff_Slowed().ElapseTime);
        // At half speed the 0.5 s walk covers about 0.75 instead of 1.5.
        Assert.InRange(Walk(game, 1, 0), 0.7f, 0.8f);
        // The walk used 0.5 s, so the 5 s slow has run out after 4.5 s more.
        game.Execute("wait 4.5");
        Assert.Null(me.BuffsComp.GetBuff_Slowed());
        // The walk goes back the other way so the soldier stays near the same spot.
        Assert.InRange(Walk(game, -1, 0), 1.45f, 1.55f);

        // shock: frozen for 1 s
        robots[0].DoResearch((int)EREASEARCH_UPGRADE.ADDIT_SHOCKED);
        Hit(me, foe, 10);
        // Frozen, the soldier covers nothing in the 0.5 s walk. The walk plus the wait then make
        // up the 1 s freeze.
        Assert.Equal(0f, Walk(game, 1, 0));
        game.Execute("wait 0.5");
        Assert.InRange(Walk(game, 1, 0), 1.45f, 1.55f);

        // burn: 5 a second for 3 s, each tick credited to the burner
        robots[0].DoResearch((int)EREASEARCH_UPGRADE.ADDIT_BURN);
        Hit(me, foe, 10);
        game.Execute("wait 0.5");
        // A plain hit carries no research add-on. It only moves LastDamager, and the next burn
        // tick must move it back.
        me.TakeDamage(10, other, Vector3.zero, Vector3.zero);
        Assert.Same(other, me.LastDamager);
        int hp = me.Health;
        // At 1.05 s after the burning hit, the tick at 1 s has landed.
        game.Execute("wait 0.55");
        Assert.Equal(hp - 5, me.Health);
        Assert.Same(foe, me.LastDamager);
        game.Execute("wait 3");
        // The ticks at 2 s and 3 s make 15 in all, and then the burn is gone.
        Assert.Equal(hp - 15, me.Health);
        Assert.Null(me.BuffsComp.GetBuff_BurnFire());
        // Fails if any script threw during the test.
        Play.NoExceptions();
    }

    [Fact]
    public void AntiDamage_ReflectsAShareToTheAttacker_AndNoReflectionBack() {
        var game = Arena("Arena_FreeAll", out var robots);
        var me = Me.Pawn;
        var foe = robots[0];
        // Waits out the 3 s spawn shield so the hits land.
        game.Execute("wait 3");

        Me.DoResearch((int)EREASEARCH_UPGRADE.ANTI_DAMAGE);
        Assert.NotNull(me.BuffsComp.GetBuff_AntiDamage());
        Hit(me, foe.Pawn, 50);
        Assert.Equal(250, me.Health);
        // A fifth of the 50 goes back to the attacker, so the robot loses 10.
        Assert.Equal(foe.Pawn.MaxHealth - 10, foe.Pawn.Health);

        // two reflectors: the reflected share is not reflected again
        foe.DoResearch((int)EREASEARCH_UPGRADE.ANTI_DAMAGE);
        int foeHp = foe.Pawn.Health;
        Hit(foe.Pawn, me, 50);
        // The robot loses the full 50, and the player, a reflector too, gets only the 10 reflected
        // share.
        Assert.Equal(foeHp - 50, foe.Pawn.Health);
        Assert.Equal(240, me.Health);
        Play.NoExceptions();
    }

    [Fact]
    public void Companions_ShieldsMeetBullets_ShurikensThrowKnives_UpToTheCap() {
        var game = Arena("Arena_FreeAll", out var robots);
        var me = Me.Pawn;
        game.Execute("wait 3");

        Me.DoResearch((int)EREASEARCH_UPGRADE.GET_SHIELD);
        // Gives the shields time to appear around the player.
        game.Execute("wait 0.5");
        var shields = me.GetComponentsInChildren<ATwining_EyeG>();
        Assert.Equal(3, shields.Length);
        Vector3 before = shields[0].Location - me.Location;
        game.Execute("wait 1");
        Vector3 after = shields[0].Location - me.Location;
        Assert.All(shields, s => Assert.InRange((s.Location - me.Location).magnitude, 0.9f, 1.1f));
        // All sit about 1 unit out, and one moves over 0.2 in a second, so they orbit.
        Assert.True((after - before).magnitude > 0.2f);

        // a robot shoots at the player: the shields fly out onto the bullets, which end on them
        var gun = robots.First(r => "guns" == r.Pawn.CurrWeapon.WeaponClass).Pawn;
        gun.transform.position = me.Location + new Vector3(3f, 0f, 0f);
        gun.RotateTowards(me.Location - gun.Location, true);
        game.Frames(5);
        var flying = new HashSet<AProjectile>();
        int blocked = 0, hp = me.Health;
        gun.StartFire();
        for (int i = 0; i < 150; i++) {
            gun.PendingFire();
            game.Frames(1);
            // A projectile that ended this frame counts as blocked if the player lost no health
            // since the last frame and a shield is within 0.7 of it.
            foreach (var p in flying.Where(p => !p.IsActive || !p.gameObject.activeSelf).ToList()) {
                flying.Remove(p);
                blocked += hp == me.Health && shields.Any(s => (s.Location - p.Location).magnitude < 0.7f) ? 1 : 0;
            }
            // Projectiles are tracked after the check, so one is seen ending only from the frame
            // after it was first active.
            flying.UnionWith(Object.FindObjectsOfType<AProjectile>().Where(p => p.IsActive));
            // This keeps the health of the frame just passed for the next comparison.
            hp = me.Health;
        }
        gun.StopFire();
        Assert.True(blocked > 0);

        // the copy research raises the cap to 5; shurikens then push out the oldest shields
        Me.DoResearch((int)EREASEARCH_UPGRADE.TWINING_COPYIED);
        Assert.Equal(5, me.GetComponentsInChildren<ATwining>().Length);
        Me.DoResearch((int)EREASEARCH_UPGRADE.GET_SHURIKEN);
        // The cap of 5 then holds the 3 shurikens and the 2 newest shields.
        Assert.Equal(3, me.GetComponentsInChildren<ATwining_EyeB>().Length);
        Assert.Equal(2, me.GetComponentsInChildren<ATwining_EyeG>().Length);

        // the player shoots at the robot in front: each shot makes the shurikens throw knives its way, which hit it too
        var hits = new List<int>();
        // Only the player's hits keep their middle digits, e.g. type 21305 gives 1305 / 100 = 13.
        // All others log -1.
        gun.OnNotify_TakeDamage += (t, by, amount, type, at, push) => hits.Add(me == by ? type % 10000 / 100 : -1);
        gun.transform.position = me.Location + new Vector3(2.5f, 0f, 0f);
        game.Execute("fire down");
        game.Execute("wait 1");
        game.Execute("fire up");
        Assert.Contains((int)EWEAPON_BULLET.KNIFE, hits);

        var twins = me.GetComponentsInChildren<ATwining>();
        me.TakeDamage(9999, gun, Vector3.zero, Vector3.zero);
        game.Execute("wait 1");
        // A destroyed Unity object compares equal to null, so all companions died with the
        // soldier.
        Assert.All(twins, t => Assert.True(null == t));
        Play.NoExceptions();
    }

    [Fact]
    public void Pickups_LaidOnTilesGivenOnTouchAndRefilled() {
        var game = Arena("Arena_FreeAll", out var robots);
        var drops = game.Find<DroppedsBuilder>();
        var tiles = (List<Vector2>)SceneKit.Get(drops, "AllSpawnTiles");
        var laid = Object.FindObjectsOfType<APickup>();
        // Each laid pickup stands on a spawn tile, matched by x and z.
        Assert.All(laid, p => Assert.Contains(new Vector2(p.Location.x, p.Location.z), tiles));
        // Only beans (0) and potions (1) are laid.
        Assert.Equal(new[] { 0, 1 }, laid.Select(p => p.Type).Distinct().OrderBy(t => t));
        int beans = laid.Count(p => 0 == p.Type), potions = laid.Count(p => 1 == p.Type);

        // a bean a robot sees: walking into it gives experience and score, and takes it from the robot's sight
        var sight = Object.FindObjectsOfType<Trigger_Vision>().First(v => v.AllPickup.Any(p => 0 == p.Type));
        var bean = sight.AllPickup.First(p => 0 == p.Type);
        int score = Me.ScoreComp.CurrentScore;
        Touch(game, bean);
        // No kill yet, so the bean's 10 is all the experience.
        Assert.Equal(10, Me.UpgradeComp.CurrentExper);
        Assert.Equal(score + GlobalConst.SCORE_BEAN, Me.ScoreComp.CurrentScore);
        Assert.False(bean.gameObject.activeSelf);
        Assert.DoesNotContain(bean, sight.AllPickup);

        // a potion is left while the soldier is at full health, and heals 100 when hurt
        var potion = Nearest(1);
        Touch(game, potion);
        // A soldier at full health leaves the potion where it lies.
        Assert.True(potion.gameObject.activeSelf);
        Me.Pawn.ChangeHealth(-150);
        Touch(game, Nearest(1));
        // After -150 and +100, the soldier is 50 below full.
        Assert.Equal(Me.Pawn.MaxHealth - 50, Me.Pawn.Health);

        // the gem the dead drop
        Touch(game, drops.DropGEM(Me.Pawn.Location + new Vector3(1.5f, 0f, 0f)));
        // The match wallet starts empty, so it holds exactly one gem's worth.
        Assert.Equal(GlobalConst.GEM_GIVE, Me.MoneyComp.CurrentValue);

        game.Execute("wait 5");
        var now = Object.FindObjectsOfType<APickup>();
        // After 5 s the taken bean and potion are laid again, back to the starting counts.
        Assert.Equal(beans, now.Count(p => 0 == p.Type));
        Assert.Equal(potions, now.Count(p => 1 == p.Type));
        Play.NoExceptions();
    }

    static APickup Nearest(int type) {
        return Object.FindObjectsOfType<APickup>().Where(p => type == p.Type)
            .OrderBy(p => (p.Location - Me.Pawn.Location).magnitude).First();
    }

    // steps next to the pickup and walks into it
    static void Touch(HostSession game, APickup pickup) {
        // 1.2 units short of the pickup. The 20-frame walk covers 20 x 0.02 s x 3 = 1.2, so it
        // ends on it.
        Me.Pawn.transform.position = pickup.Location + new Vector3(-1.2f, 0f, 0f);
        game.Frames(1);
        Walk(game, 1, 0, 20);
    }
}
