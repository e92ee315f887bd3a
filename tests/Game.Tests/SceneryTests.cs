/*
 * Checks death and rebirth scenes, cut-scene timers, pointers that follow the player, and scenery
 * that reacts to touches, time or lifestage. Each test builds only the components it needs on the
 * reset world, then advances it with Step or Run. Level changes are read back from
 * Application.loadedLevelName or Application.levelsAsked, and saved progress from PlayerPrefs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Death and rebirth, and scenery.
public class SceneryTests : Scene
{
    [Fact]
    public void RagDollSwapsThePlayerAndLoadsTownAfterFiveSeconds()
    {
        var man = Player(Vector3.zero);
        var rag = Add<RagDoll>(Make("rag trigger", Vector3.zero));
        rag.thePrefab = Prefab("ragdoll");
        Touch(rag.gameObject, man);
        // A destroyed GameObject converts to false, so Assert.False(man) checks that the player
        // was removed during this step.
        Engine.Step(0.1f);
        Assert.False(man);
        Assert.Single(Named("ragdoll(Clone)"));
        // Counting the first step, 4.9 s have now passed with no level loaded. After 0.2 s more,
        // 5.1 s in all, Town must be loaded.
        Run(4.8f);
        Assert.Null(Application.loadedLevelName);
        Run(0.2f);
        Assert.Equal("Town", Application.loadedLevelName);

        // Continues in the same world without a reset, so the ragdoll and the loaded level remain.
        var camObj = Make("rag camera", Vector3.zero);
        var cam = Add<Camera>(camObj);
        Add<OnRagDoll>(camObj).cam1 = cam;
        Add<RagDollCamera>(camObj);
        camObj.transform.rotation = Quaternion.Euler(30, 70, 20);
        // Received compares against the stored pid, so event 8 must arrive keyed by pid 8.
        PlayerPrefs.SetInt("pid", 8);
        Add<rag_event>(camObj);
        Engine.Step(0.1f);
        Assert.False(cam.enabled);
        // The start rotation (30, 70, 20) is expected to become (0, 70, 0), keeping only the yaw.
        Assert.True(Vector3.Distance(new Vector3(0, 70, 0), camObj.transform.eulerAngles) < 0.01f);
        // Polls rather than asserting once, because the event may need real time to reach the
        // server.
        StepUntil(() => Received(8));
    }

    [Fact]
    public void FrozenSlideShowsThenReloadsTheSavedRoom()
    {
        var slide = Add<show_slide_after_timer>(Make("slide", Vector3.zero));
        slide.time_to_wait = 2;
        PlayerPrefs.SetInt("room", 3);
        // With time_to_wait 2, the text must be absent at 1.9 s and present at 2.1 s. The load
        // must come between 3.9 s and 4.1 s.
        Run(1.9f);
        Assert.DoesNotContain(GUI.drawn, d => d.text == "You Froze to Death");
        Run(0.2f);
        Assert.Contains(GUI.drawn, d => d.text == "You Froze to Death");
        Run(1.8f);
        Assert.Null(Application.loadedLevelName);
        Run(0.2f);
        // The saved room 3 is expected to lead to wooly_fight, with the load flag stored as 1.
        Assert.Equal("wooly_fight", Application.loadedLevelName);
        Assert.Equal(1, PlayerPrefs.GetInt("load"));
    }

    [Fact]
    public void CutScenesMoveOnAfterTheirTimerOrTheJerButton()
    {
        var rebirth = Add<rebirth_script>(Make("rebirth", Vector3.zero));
        Run(4.9f);
        Assert.Null(Application.loadedLevelName);
        Run(0.2f);
        Assert.Equal("Town", Application.loadedLevelName);
        // Rebirth must save load 1, position (0, 0, 100), room 0 and lifestage 1.
        Assert.Equal(new[] { 1, 0, 0, 100, 0, 1 }, new[] { "load", "x", "y", "z", "room", "lifestage" }.Select(k => PlayerPrefs.GetInt(k)));

        // Reset so the rebirth object cannot ask for another level during the next part.
        Engine.Reset();
        Add<TimeThenNextRoom>(Make("credits", Vector3.zero));
        Add<MamothCutscene>(Make("mammoth cut", Vector3.zero));
        Input.Press("Jer");
        Engine.Step(0.1f);
        // A single Jer press must make both scenes ask for their levels in the same step, in this
        // order.
        Assert.Equal(new[] { "Menu", "wooly_fight" }, Application.levelsAsked);
        Engine.Reset();
        Add<MamothCutscene>(Make("mammoth cut", Vector3.zero));
        // Without the button, the mammoth cut-scene must move on by itself within 5.1 s.
        Run(5.1f);
        Assert.Equal("wooly_fight", Application.loadedLevelName);
    }

    [Fact]
    public void PointersFollowThePlayerAndTurnToTheirTargets()
    {
        var man = Player(new Vector3(3, 2, 1));
        var door = Make("door", new Vector3(10, 50, 0));
        var board = Add<billboard_script>(Make("board", Vector3.zero));
        board.playa = man.transform;
        var arrow = Add<point_to_door>(Make("arrow", Vector3.zero));
        arrow.target = door.transform;
        arrow.playa = man.transform;
        Add<north_pointer_script>(Make("amulet", Vector3.zero)).playa = man.transform;
        var look = Add<LookAt>(Make("looker", new Vector3(0, 0, 0)));
        look.target = door.transform;
        var bird = Add<BirdScript>(Make("bird", Vector3.zero));
        Engine.Step(0.1f);
        Assert.Equal(man.transform.position, board.transform.position);
        // The arrow must sit 0.4 above the player at (3, 2, 1).
        Assert.Equal(new Vector3(3, 2.4f, 1), arrow.transform.position);
        Assert.Equal(90f + 135f, arrow.transform.eulerAngles.y, 2);
        // The amulet is expected 6.4 ahead of the player on z.
        Assert.Equal(new Vector3(3, 2, 7.4f), GameObject.Find("amulet").transform.position);
        // The target at (10, 50, 0) must give yaw 90 with no pitch, so its height is ignored.
        Assert.True(Vector3.Distance(new Vector3(0, 90, 0), look.transform.eulerAngles) < 0.01f);
        // The bird must stay 45 from the origin while moving, so it circles.
        Assert.Equal(45f, bird.transform.position.magnitude, 3);
        Vector3 before = bird.transform.position;
        Engine.Step(0.1f);
        Assert.Equal(45f, bird.transform.position.magnitude, 3);
        Assert.NotEqual(before, bird.transform.position);
    }

    [Fact]
    public void ScenerySinksHidesAndFlickers()
    {
        var boat = Make("boat", Vector3.zero);
        var anim = Add<Animation>(boat);
        Add<BoatDie>(boat);
        var sign = Make("sign", Vector3.zero);
        var sr = Add<Renderer>(sign);
        Add<visis_invis>(sign);
        Engine.Step(0.1f);
        Assert.True(anim.IsPlaying("Sink"));
        Assert.False(sr.enabled);
        // The sign is hidden at lifestage 0 and must reappear once lifestage 1 is read on the next
        // step.
        PlayerPrefs.SetInt("lifestage", 1);
        Engine.Step(0.1f);
        Assert.True(sr.enabled);

        var man = Player(new Vector3(50, 0, 0));
        var fireObj = Make("campfire", Vector3.zero);
        var light = Add<Light>(fireObj);
        var fire = Add<fire_Script>(fireObj);
        fire.flame = Prefab("flame");
        Run(1);
        Assert.Equal(1f, light.intensity);
        man.transform.position = new Vector3(5, 0, 0);
        Run(1);
        // Once the player is 5 away instead of 50, the light must drop to about 0.1, with no
        // flames yet.
        Assert.InRange(light.intensity, 0.05f, 0.15f);
        Assert.Empty(Named("flame(Clone)"));

        // A fresh clone is touched so the prefab itself is not destroyed.
        var bullet = (GameObject)Object.Instantiate(Prefab("bullet"));
        Touch(fireObj, bullet);
        Engine.Step(0.1f);
        Assert.False(bullet);
        Assert.InRange(light.intensity, 0.85f, 1f);
        // After the bullet lights the fire, more than 100 flames appear within 21 s. Over the next
        // 2 s none may be added, and within 5 s more the light must be dim again.
        Run(21);
        int flames = Named("flame(Clone)").Length;
        Assert.True(flames > 100);
        Run(2);
        Assert.Equal(flames, Named("flame(Clone)").Length);
        Run(5);
        Assert.InRange(light.intensity, 0.05f, 0.15f);
    }

    [Fact]
    public void SpearsSwapVillagersAndDestroyedThingsPlayTheirSound()
    {
        var spear = Make("spear", Vector3.zero, "spear");
        var villager = Make("villager", new Vector3(4, 0, 0));
        Add<Villager>(villager).thePrefab = Prefab("dead villager");
        var target = Make("target", new Vector3(8, 0, 0));
        Add<CollideWithSpear>(target).Good_prefab = Prefab("good");
        var stone = Make("stone", Vector3.zero);
        Add<play_sound_on_destroy_script>(stone).snd = new AudioClip("crack", 1);
        Touch(villager, spear);
        Touch(target, spear);
        // A touch from an object without the spear tag must make no second "good" clone and log no
        // error.
        Touch(target, Make("rock", Vector3.zero));
        Object.Destroy(stone);
        Engine.Step(0.1f);
        Assert.False(villager);
        // The dead villager must replace the live one at the same spot, (4, 0, 0).
        Assert.Equal(new Vector3(4, 0, 0), Named("dead villager(Clone)").Single().transform.position);
        Assert.Single(Named("good(Clone)"));
        Assert.Empty(Engine.errors);
        Assert.Contains("crack", AudioSource.played);
    }
}
