/*
 * Tests the animal AI scripts by building each creature as a GameObject that carries animation,
 * audio, a collider, a rigidbody and its AI component, then stepping the engine. Each test asserts
 * on the AI's numeric state, the current animation clip, the clones spawned as drops, tags,
 * physics components and stored PlayerPrefs. SetDrops fills an AI's public drop fields through
 * reflection. Animal leaves those fields empty, while Beast fills them at once. Hit, Run,
 * Engine.Step and StepUntil drive collisions and time. Drops are counted by clone name through
 * Named.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Prey, beasts and bosses, set up as the game's scenes hold them.
public class AnimalTests : Scene
{
    /// <summary>
    /// Unlike Beast, this leaves the AI's drop fields empty, so callers that need drops call
    /// SetDrops afterwards.
    /// </summary>
    static GameObject Animal<T>(string tag, Vector3 position) where T : MonoBehaviour
    {
        var go = Make(tag, position, tag);
        Add<Animation>(go);
        Add<AudioSource>(go);
        Add<Collider>(go);
        Add<Rigidbody>(go);
        Add<T>(go);
        return go;
    }

    /// <summary>
    /// Looks only at public instance fields and fills the ones named rag_prefab, spear_parent,
    /// spear_stuck, skin or meat with a prefab. Fields with any other name are left as they were.
    /// </summary>
    static void SetDrops(MonoBehaviour ai)
    {
        foreach (var f in ai.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
        {
            // Each known field name maps to its own prefab: spear_parent gets "stuck spear",
            // spear_stuck gets "loose spear", and skin and meat each get a prefab of their own
            // name.
            object drop = f.Name == "rag_prefab" ? Prefab("ragdoll") : f.Name == "spear_parent" ? Prefab("stuck spear", "spear") :
                f.Name == "spear_stuck" ? Prefab("loose spear", "spear2") :
                f.Name == "skin" || f.Name == "meat" ? (object)Prefab(f.Name, f.Name) : null;
            // A null here means the field name matched none of the drops.
            if (drop == null) continue;
            // The prefab is a GameObject, so a Transform-typed field gets its transform and a
            // GameObject field gets the object itself. A matching name on a field of any other
            // type is skipped.
            if (f.FieldType == typeof(Transform)) f.SetValue(ai, ((GameObject)drop).transform);
            else if (f.FieldType == typeof(GameObject)) f.SetValue(ai, drop);
        }
    }

    // A beast or boss of the given kind at the origin, with its drops.
    static GameObject Beast(System.Type kind, string tag)
    {
        var go = Make(tag, Vector3.zero, tag);
        // The AI type is added through its runtime Type so that one theory can run over several AI
        // classes. Its drops are filled right after.
        foreach (var t in new[] { typeof(Animation), typeof(AudioSource), typeof(Collider), typeof(Rigidbody), kind }) go.AddComponent(t);
        SetDrops((MonoBehaviour)go.GetComponent(kind));
        return go;
    }

    /// <summary>
    /// A bare object tagged "spear" that serves as the thing a creature is hit by.
    /// </summary>
    static GameObject Spear(Vector3 at) { return Make("spear", at, "spear"); }

    /// <summary>
    /// The heading around the vertical axis, in degrees from 0 to 360.
    /// </summary>
    static float Yaw(GameObject g) { return g.transform.eulerAngles.y; }

    [Fact]
    public void FoxIdlesStalksTheCloakFleesAtMostNinetyDegreesASecondAndDiesToASpear()
    {
        // The player starts 30 units away, and the fox is expected to idle in state 0 there.
        var man = Player(new Vector3(0, 0, 30));
        var foxObj = Animal<fox_ai_script>("fox", Vector3.zero);
        var fox = foxObj.GetComponent<fox_ai_script>();
        SetDrops(fox);
        Engine.Step(0.1f);
        Assert.Equal(0, fox.state);
        Assert.Equal("idle_fox", foxObj.animation.current);

        // A cloak 15 units away switches the fox to state 2 and the stalking clip.
        var cloak = Make("coat", new Vector3(0, 0, 15), "cloak");
        Engine.Step(0.1f);
        Assert.Equal(2, fox.state);
        Assert.Equal("stalk_fox", foxObj.animation.current);
        Object.Destroy(cloak);

        // At 12 units from the player, the fox moves to state 3 within two steps and flees.
        man.transform.position = new Vector3(0, 0, 12);
        Engine.Steps(2, 0.1f);
        Assert.Equal(3, fox.state);
        float before = Yaw(foxObj);
        Engine.Step(0.1f);
        Assert.Equal("run_fox", foxObj.animation.current);
        // The yaw change is wrapped: a raw difference above 180 becomes 360 minus it. For example,
        // 355 to 4 gives |−351| = 351, then 9. Nine degrees in 0.1 s is the 90° per second limit.
        Assert.Equal(9f, System.Math.Abs(Mathf.Abs(Yaw(foxObj) - before) > 180 ? 360 - Mathf.Abs(Yaw(foxObj) - before) : Yaw(foxObj) - before), 2);
        Run(3);
        Vector3 away = foxObj.transform.position - man.transform.position;
        // After three seconds of fleeing, the fox must face within 5° of straight away from the
        // player and be more than 14 units off.
        Assert.InRange(Mathf.Abs(Yaw(foxObj) - Quaternion.LookRotation(away).eulerAngles.y), 0, 5);
        Assert.True(away.magnitude > 14);

        var spear = Spear(foxObj.transform.position);
        Hit(foxObj, spear);
        Engine.Step(0.1f);
        // A spear kill destroys the spear and leaves one skin and a stuck spear tagged spear2. It
        // retags the fox "none", makes its collider a trigger and removes its rigidbody.
        Assert.False(spear);
        Assert.Single(Named("skin(Clone)"));
        Assert.Equal("spear2", Named("stuck spear(Clone)").Single().tag);
        Assert.Equal("none", foxObj.tag);
        Assert.True(foxObj.collider.isTrigger);
        Assert.Null(foxObj.rigidbody);

        // Moving the player 60 units away puts the dead fox in state 5. A second spear then drops
        // no second skin.
        man.transform.position = foxObj.transform.position + new Vector3(0, 0, 60);
        Engine.Steps(2, 0.1f);
        Assert.Equal(5, fox.state);
        Hit(foxObj, Spear(foxObj.transform.position));
        Assert.Single(Named("skin(Clone)"));
    }

    [Fact]
    public void PenguinAndSealDieToASpearWithMeatGrowThePlayerAndReportEventThree()
    {
        // The stored pid is set before the kills, which report event 3.
        PlayerPrefs.SetInt("pid", 12);
        Player(new Vector3(0, 0, 50));
        var penguin = Animal<penguin_ai_script>("penguin", Vector3.zero);
        SetDrops(penguin.GetComponent<penguin_ai_script>());
        var seal = Animal<seal_ai_script>("seal", new Vector3(20, 0, 0));
        SetDrops(seal.GetComponent<seal_ai_script>());
        Engine.Step(0.1f);
        Hit(penguin, Spear(Vector3.zero));
        // A spear kill of prey raises lifestage to 1 and drops one meat.
        Assert.Equal(1, PlayerPrefs.GetInt("lifestage"));
        Assert.Single(Named("meat(Clone)"));
        Assert.Equal("Die", penguin.animation.current);
        StepUntil(() => Received(3));
        // The list is cleared under the server's own lock, so the next Received(3) can only come
        // from the seal.
        lock (server.events) server.events.Clear();

        Hit(seal, Spear(Vector3.zero));
        // A seal wider than 1.2 drops two meat, otherwise one. For example, scale 1.3 gives 2 and
        // a total of 3 with the penguin's.
        int meat = seal.transform.localScale.x > 1.2f ? 2 : 1;
        Assert.Equal(1 + meat, Named("meat(Clone)").Length);
        StepUntil(() => Received(3));
        // Hitting the dead penguin and seal again must add no meat.
        Hit(penguin, Spear(Vector3.zero));
        Hit(seal, Spear(Vector3.zero));
        Assert.Equal(1 + meat, Named("meat(Clone)").Length);
    }

    [Fact]
    public void ABearKillsPenguinsAndSealsAndACloserPredatorIsTheThreat()
    {
        Player(new Vector3(0, 0, 20));
        var penguin = Animal<penguin_ai_script>("penguin", Vector3.zero);
        SetDrops(penguin.GetComponent<penguin_ai_script>());
        var seal = Animal<seal_ai_script>("seal", new Vector3(5, 0, 0));
        SetDrops(seal.GetComponent<seal_ai_script>());
        // The wolf is 3 units from the penguin against the player's 20. For the seal at (5,0,0) it
        // is about 5.8 units against about 20.6, so the wolf is the closest threat to both.
        var wolf = Make("wolf", new Vector3(0, 0, 3), "wolf");
        Engine.Step(0.1f);
        Assert.Same(wolf, penguin.GetComponent<penguin_ai_script>().FindClosestThreat());
        Assert.Same(wolf, seal.GetComponent<seal_ai_script>().FindClosestThreat());
        Object.Destroy(wolf);
        Engine.Step(0.1f);
        // With the wolf gone, the player object "Man" becomes the threat.
        Assert.Equal("Man", penguin.GetComponent<penguin_ai_script>().FindClosestThreat().name);

        var bear = Make("bear", Vector3.zero, "bear");
        // A bear kill still drops one meat each and retags both animals. Lifestage stays 0,
        // because only spear kills grow the player.
        Hit(penguin, bear);
        Hit(seal, bear);
        Assert.Equal(2, Named("meat(Clone)").Length);
        Assert.Equal("none", penguin.tag);
        Assert.Equal("none", seal.tag);
        Assert.Equal(0, PlayerPrefs.GetInt("lifestage"));
        Engine.Step(0.1f);
        Assert.Empty(Engine.errors);
        Assert.True(seal.collider.isTrigger);
    }

    [Theory]
    [InlineData(typeof(moose_ai_script), "moose")]
    [InlineData(typeof(yak_ai_script), "yak")]
    [InlineData(typeof(walrus_ai_script), "walrus")]
    [InlineData(typeof(RamAiScript), "ram")]
    [InlineData(typeof(wolf_ai_script), "wolf")]
    public void BeastsChargeDieToASpearWithTheirDropsAndKillOnTouch(System.Type kind, string tag)
    {
        PlayerPrefs.SetInt("pid", 2);
        var man = Player(new Vector3(0, 0, 7));
        var beast = Beast(kind, tag);
        var ai = (MonoBehaviour)beast.GetComponent(kind);
        // Turning the beast to face +x puts the player, 7 units along +z, off its heading. Closing
        // the distance within half a second shows that it turned and charged.
        beast.transform.rotation = Quaternion.Euler(0, 90, 0);
        Run(0.5f);
        Assert.Empty(Engine.errors);
        Assert.True((beast.transform.position - man.transform.position).magnitude < 7, beast.transform.position.ToString());

        Hit(beast, Spear(beast.transform.position));
        Run(5);
        Assert.Empty(Engine.errors);
        Assert.NotEmpty(Named("skin(Clone)"));
        Assert.Equal("spear2", Named("stuck spear(Clone)").Single().tag);
        // Touching a dead beast leaves no ragdoll, so the player survives it.
        Hit(beast, man);
        Assert.Empty(Named("ragdoll(Clone)"));

        Engine.Step(0.1f);
        // A fresh, living beast kills the player on touch, and exactly one ragdoll appears.
        Hit(Beast(kind, tag), man);
        Engine.Step(0.1f);
        Assert.False(man);
        Assert.Single(Named("ragdoll(Clone)"));
        Engine.Steps(2, 0.1f);
        Assert.Empty(Engine.errors);
        // With room 2 stored, the dead beast's die message loads bear_fight.
        PlayerPrefs.SetInt("room", 2);
        ai.SendMessage("die", null);
        Assert.Equal("bear_fight", Application.loadedLevelName);
    }

    [Fact]
    public void ARamChargingAtTopSpeedNeverTurnsAwayFromThePlayer()
    {
        var man = Player(new Vector3(0, 0, 5));
        var ram = Animal<RamAiScript>("ram", Vector3.zero);
        // 250 steps of 0.1 s, 25 seconds in all, keep the player 5 units straight ahead so the ram
        // reaches its charging state 2.
        for (int i = 0; i < 250; i++)
        {
            man.transform.position = ram.transform.position + ram.transform.forward * 5;
            Engine.Step(0.1f);
        }
        Assert.Equal(2, ram.GetComponent<RamAiScript>().state);
        float before = Yaw(ram);
        // The player is moved 30° to one side of the ram's heading.
        man.transform.position = ram.transform.position + Quaternion.Euler(0, 30, 0) * ram.transform.forward * 5;
        Engine.Step(0.1f);
        // Adding 540, taking modulo 360 and subtracting 180 wraps the signed change into
        // −180..180. For example, 350 to 10 gives (10−350+540)%360−180 = 20. A value from 0 to 30
        // means it turned toward the player without overshooting.
        Assert.InRange((Yaw(ram) - before + 540) % 360 - 180, 0, 30);
    }

    [Fact]
    public void AYakRunningWithItsHerdMateGoesOnRunningWhenTheMateDies()
    {
        Player(new Vector3(0, 0, -60));
        // A wolf 10 units behind the first yak starts the herd running.
        Make("wolf", new Vector3(0, 0, -10), "wolf");
        var first = Animal<yak_ai_script>("yak", Vector3.zero);
        SetDrops(first.GetComponent<yak_ai_script>());
        var mate = Animal<yak_ai_script>("yak", new Vector3(0, 0, 14));
        var mateAi = mate.GetComponent<yak_ai_script>();
        // The mate must reach state 7 before the first yak is speared.
        StepUntil(() => mateAi.state == 7);
        Hit(first, Spear(first.transform.position));
        StepUntil(() => first.GetComponent<yak_ai_script>().state == 6);
        Vector3 at = mate.transform.position;
        Engine.Steps(3, 0.1f);
        Assert.Empty(Engine.errors);
        // After the first yak reaches state 6, the mate must still move more than half a unit in
        // 0.3 s.
        Assert.True((mate.transform.position - at).magnitude > 0.5f);
    }

    [Theory]
    [InlineData(typeof(polar_bear_ai_script), "bear")]
    [InlineData(typeof(MooseBoss), "moose")]
    public void BossFleesFromTheFirstSpearAndDiesInTheFinalChargeAfterTheSecond(System.Type kind, string tag)
    {
        PlayerPrefs.SetInt("pid", 21);
        var man = Player(new Vector3(0, 0, 12));
        var boss = Beast(kind, tag);
        Run(1);
        Hit(boss, Spear(boss.transform.position));
        Run(6);
        Assert.Empty(Engine.errors);
        // One spear is not enough: bosskill stays 0 after six seconds.
        Assert.Equal(0, PlayerPrefs.GetInt("bosskill"));
        // The player is set 12 units from the fled boss so it can charge again.
        man.transform.position = boss.transform.position + new Vector3(0, 0, 12);
        Run(2);
        Hit(boss, Spear(boss.transform.position));
        Run(8);
        Assert.Empty(Engine.errors);
        // The second spear ends the fight, and bosskill becomes 1. The cut2 level loads only after
        // a further ten seconds.
        Assert.Equal(1, PlayerPrefs.GetInt("bosskill"));
        Assert.NotEmpty(Named("skin(Clone)"));
        Assert.Null(Application.loadedLevelName);
        Run(10);
        Assert.Equal("cut2", Application.loadedLevelName);

        // A fresh boss still kills the player on touch.
        Hit(Beast(kind, tag), man);
        Engine.Steps(2, 0.1f);
        Assert.False(man);
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void MammothsBringCalvesAfterTheFirstKillAndTheCutSceneAfterTheThird()
    {
        Player(new Vector3(0, 0, 100));
        var managerObj = Make("mammoth manager", Vector3.zero);
        var manager = Add<mammoth_manager>(managerObj);
        manager.mam_pref = PrefabT("calf");
        manager.start_song = new AudioClip("start song", 2);
        manager.loop_song = new AudioClip("loop song", 1);
        // With bosskill 1, the manager is expected to store room 3 and start the opening song.
        PlayerPrefs.SetInt("bosskill", 1);
        var mammoth = Make("mammoth", new Vector3(0, 0, 10), "mammoth");
        // The mammoth is built by hand, because Beast places it at the origin and this one sits 10
        // units out.
        foreach (var t in new[] { typeof(Animation), typeof(AudioSource), typeof(Collider), typeof(Rigidbody), typeof(wooly_ai_script) }) mammoth.AddComponent(t);
        SetDrops(mammoth.GetComponent<wooly_ai_script>());
        mammoth.GetComponent<wooly_ai_script>().sounds = new[] { new AudioClip("mammoth cry", 1) };
        Engine.Step(0.1f);
        Assert.Equal(3, PlayerPrefs.GetInt("room"));
        Assert.Equal("start song", managerObj.audio.clip.name);
        // Two spears kill the mammoth. It then counts as one kill, two calves appear and the
        // looping song plays.
        Hit(mammoth, Spear(mammoth.transform.position));
        Hit(mammoth, Spear(mammoth.transform.position));
        Run(4);
        Assert.Empty(Engine.errors);
        Assert.Equal(1, mammoth_manager.num_killed);
        Assert.Equal(2, Named("calf(Clone)").Length);
        Assert.Equal("loop song", managerObj.audio.clip.name);
        Assert.True(managerObj.audio.isPlaying);

        // num_killed is static, so the test sets the third kill directly. Bosskill becomes 2, and
        // cut3 loads between 9.8 and 10.2 seconds later.
        mammoth_manager.num_killed = 3;
        Run(9.8f);
        Assert.Equal(2, PlayerPrefs.GetInt("bosskill"));
        Assert.Null(Application.loadedLevelName);
        Run(0.4f);
        Assert.Equal("cut3", Application.loadedLevelName);
    }
}
