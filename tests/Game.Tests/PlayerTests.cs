/*
 * Tests the player's spawn, movement, spear, backpack upkeep, pick-ups, HUD and cameras. Spawn
 * builds the player and, unless told otherwise, the movement script with its prefabs and sounds.
 * It then adds the backpack through Pack, which PlayerUpkeepTests reuses. Much of the state under
 * test is static on backpack, simple_movement_script, mouse_follow and dog_ai_script, so tests set
 * and read it through the type. They drive the player with Input presses and steps of the engine.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The player as the game's scene holds it.
public class PlayerTests : Scene
{
    GameObject man;
    backpack pack;
    simple_movement_script move;

    /// <summary>
    /// Passing false leaves only the backpack, for tests of the backpack's own upkeep.
    /// </summary>
    void Spawn(bool movement = true)
    {
        man = Player(new Vector3(0, 0, 0));
        if (movement)
        {
            move = Add<simple_movement_script>(man);
            move.spear_prefab = Prefab("spear", "spear");
            move.saved_prefab = Prefab("saved");
            move.pickUpSound = new AudioClip("pickup", 0.3f);
            move.berryPickUpSound = new AudioClip("berry", 0.3f);
            move.tut_fire = new Texture2D("tut_fire");
            // The step sound is static, so it is set on the type rather than on this instance.
            simple_movement_script.step_snd = new AudioClip("step", 0.5f);
        }
        pack = Pack(man);
    }

    // The coat as the player carries it, with placeholder prefabs, sound and pictures.
    internal static backpack Pack(GameObject man)
    {
        var pack = Add<backpack>(man);
        pack.rag_prefab = Prefab("ragdoll");
        pack.coat_prefab = Prefab("coat", "cloak");
        pack.drop_snd = new AudioClip("drop", 0.5f);
        // Every texture field gets a texture named after the field. Tests can then find a HUD draw
        // by texture reference or by name, as with the tut_ hints.
        foreach (var f in typeof(backpack).GetFields().Where(f => f.FieldType == typeof(Texture) || f.FieldType == typeof(Texture2D)))
            f.SetValue(pack, new Texture2D(f.Name));
        return pack;
    }

    /// <summary>
    /// Press and release fall in separate steps, so a key-down and a later key-up are both seen.
    /// </summary>
    static void Tap(string key, float dt = 0.1f)
    {
        Input.Press(key);
        Engine.Step(dt);
        Input.Release(key);
        Engine.Step(dt);
    }

    [Fact]
    public void SpawnTakesTheSavedPlaceAndFillsTheBackpack()
    {
        // With load set to 1, the player must spawn at the saved x, y and z.
        foreach (var (k, v) in new[] { ("load", 1), ("x", 10), ("y", 5), ("z", 20), ("coats", 7), ("meat", 3) }) PlayerPrefs.SetInt(k, v);
        Spawn();
        Engine.Step(0.1f);
        Assert.Equal(new Vector3(10, 7, 20), man.transform.position);
        // Spawning clears load and writes the position back, so the saved y becomes 7.
        Assert.Equal(new[] { 0, 10, 7, 20 }, new[] { "load", "x", "y", "z" }.Select(k => PlayerPrefs.GetInt(k)));
        Assert.Equal(7f, backpack.skins);
        Assert.Equal(5f, backpack.meat);
        Assert.True(backpack.on);
    }

    [Fact]
    public void WalkingDrainsStaminaRegainsWarmthWithTheCoatAndPlaysSteps()
    {
        Spawn();
        Engine.Step(0.1f);
        backpack.warmth = 50;
        Input.Press("w");
        Run(1);
        // One second of walking costs 0.5 stamina. With the coat on, warmth goes from 50 to 50 +
        // 2.5 − 1.02 = 51.48, checked to two decimals.
        Assert.Equal(99.5f, backpack.stamina, 3);
        Assert.Equal(50 + 2.5f - 1.02f, backpack.warmth, 2);
        // The step sound plays while moving and stops one step after the key is released.
        Assert.True(man.audio.isPlaying);
        Input.Release("w");
        Engine.Step(0.1f);
        Assert.False(man.audio.isPlaying);
        Tap("escape");
        Assert.Equal("menu", Application.loadedLevelName);
    }

    /// <summary>
    /// A visible spear held by the player, expected to be hidden once the throw happens.
    /// </summary>
    GameObject HeldSpear()
    {
        var held = Make("held spear", Vector3.zero);
        Add<Renderer>(held);
        Add<spear_invis_script>(held);
        return held;
    }

    [Fact]
    public void SpearThrowsAfterTheWindUpOrCancelsOnAShortRelease()
    {
        Spawn();
        var held = HeldSpear();
        Engine.Step(0.1f);
        // The coat is taken off, which the throw tests use.
        backpack.on = false;
        Input.PressMouse(0);
        // Releasing after 0.3 s cancels: nothing is thrown, the player can move again and range
        // resets to 0.
        Run(0.3f);
        Input.ReleaseMouse(0);
        Run(1);
        Assert.Empty(Named("spear(Clone)"));
        Assert.True(simple_movement_script.can_move);
        Assert.Equal(0f, simple_movement_script.range);

        Input.PressMouse(0);
        // After a 0.7 s wind-up, the spear appears between 0.3 and 0.5 s after release, at
        // (0,1,0). The player is held in place until then.
        Run(0.7f);
        Input.ReleaseMouse(0);
        Run(0.3f);
        Assert.Empty(Named("spear(Clone)"));
        Assert.False(simple_movement_script.can_move);
        Run(0.2f);
        Assert.Equal(new Vector3(0, 1, 0), Named("spear(Clone)").Single().transform.position);
        Assert.False(simple_movement_script.spear);
        Assert.True(simple_movement_script.can_move);
        Assert.False(held.renderer.enabled);
    }

    /// <summary>
    /// The camera at (0,20,−10) looks at the origin. The returned "Aimer" dot is a child of the
    /// object running mouse_follow.
    /// </summary>
    GameObject Aimer()
    {
        var cam = Make("Main Camera", new Vector3(0, 20, -10), "MainCamera");
        Add<Camera>(cam);
        cam.transform.LookAt(Vector3.zero);
        var aimer = Make("aimer", Vector3.zero);
        var dot = Make("Aimer", Vector3.zero);
        Add<Renderer>(dot);
        dot.transform.parent = aimer.transform;
        Add<mouse_follow>(aimer);
        return dot;
    }

    /// <summary>
    /// The spear script is added to the prefab before cloning, so the clone at (0,1,0) starts its
    /// flight with the stuck-spear prefab and throw sound set.
    /// </summary>
    GameObject ThrownSpear()
    {
        var prefab = Prefab("spear", "spear");
        var script = Add<spear_script>(prefab);
        script.spear_stuck = PrefabT("stuck spear", "spear2");
        script.throw_snd = new AudioClip("throw", 0.5f);
        return (GameObject)Object.Instantiate(prefab, new Vector3(0, 1, 0), Quaternion.identity);
    }

    [Fact]
    public void AimFollowsTheCursorOnThePlayersPlaneAndTheSpearFliesThereAndSticks()
    {
        Spawn();
        var dot = Aimer();
        // The screen centre must map to (0,1,0), on the plane one unit up where the spear flies.
        Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        Engine.Step(0.02f);
        // The aim dot is shown only while the coat is off.
        Assert.True(dot.renderer.enabled == !backpack.on);
        Assert.True((mouse_follow.aim_point - new Vector3(0, 1, 0)).magnitude < 0.01f);
        Input.mousePosition = new Vector3(Screen.width * 0.75f, Screen.height / 2f, 0);
        Engine.Step(0.02f);
        Assert.True(mouse_follow.aim_point.x > 1 && System.Math.Abs(mouse_follow.aim_point.y - 1) < 1e-4f);

        Vector3 aim = mouse_follow.aim_point;
        var spear = ThrownSpear();
        Vector3 p0 = spear.transform.position;
        // Half a second in 0.01 s steps must carry the spear between 15.5 and 16.1 units.
        Run(0.5f, 0.01f);
        Assert.Contains("throw", AudioSource.played);
        Vector3 step = spear.transform.position - p0, toAim = aim - p0;
        Assert.InRange(step.magnitude, 15.5f, 16.1f);
        // The horizontal cross product is near zero when the flight lies along the line to the aim
        // point. The tolerance grows with both lengths.
        Assert.True(System.Math.Abs(step.x * toAim.z - step.z * toAim.x) < 0.01f * step.magnitude * toAim.magnitude);
        Assert.True(step.y < 0);
        var terrain = Make("terrain", new Vector3(0, -1, 0), "terrain");
        // Striking terrain destroys the flying spear and leaves one stuck spear.
        Hit(spear, terrain);
        Engine.Step(0.01f);
        Assert.False(spear);
        Assert.Single(Named("stuck spear(Clone)"));
    }

    [Fact]
    public void AFlyingSpearComesBackAfterTwentySixSeconds()
    {
        Spawn();
        Engine.Step(0.1f);
        simple_movement_script.spear = false;
        mouse_follow.aim_point = new Vector3(0, 1, 30);
        var spear = ThrownSpear();
        // Small steps bracket the return between 25.9 and 26.1 seconds. The spear is destroyed and
        // the static spear flag comes back.
        Run(25.9f, 0.005f);
        Assert.True(spear);
        Assert.False(simple_movement_script.spear);
        Run(0.2f, 0.005f);
        Assert.False(spear);
        Assert.True(simple_movement_script.spear);
    }
}

public class PlayerUpkeepTests : Scene
{
    GameObject man;
    backpack pack;

    void Spawn(bool movement = true)
    {
        man = Player(Vector3.zero);
        if (movement)
        {
            var move = Add<simple_movement_script>(man);
            move.saved_prefab = Prefab("saved");
            move.pickUpSound = new AudioClip("pickup", 0.3f);
            move.berryPickUpSound = new AudioClip("berry", 0.3f);
            move.tut_fire = new Texture2D("tut_fire");
        }
        pack = PlayerTests.Pack(man);
        // One step lets the scripts start before a test touches them.
        Engine.Step(0.1f);
    }

    static void Tap(string key)
    {
        Input.Press(key);
        Engine.Step(0.1f);
        Input.Release(key);
        Engine.Step(0.1f);
    }

    /// <summary>
    /// Touches the player with a new item that uses the tag as both name and tag.
    /// </summary>
    void Pick(string tag) { Touch(man, Make(tag, Vector3.zero, tag)); }

    [Fact]
    public void PickUpsAreLimitedToFourWithoutTheCoatAndUnlimitedWithIt()
    {
        Spawn();
        float meat = backpack.meat;
        for (int i = 0; i < 6; i++) { Pick("meat"); Pick("skin"); }
        // With the coat on, all six meat and six skins count.
        Assert.Equal(meat + 6, backpack.meat);
        Assert.Equal(6f, backpack.skins);
        Assert.Contains("pickup", AudioSource.played);

        backpack.on = false;
        for (int i = 0; i < 6; i++) { Pick("meat"); Pick("skin"); Pick("berry"); }
        Engine.Step(0.1f);
        // Without the coat, meat and skins stop at four pocketed each, counted in meat2 and
        // skins2. Berries are not capped, so meat rises by 6 + 4 + 6, skins reach 6 + 4 = 10 and
        // two meat stay on the ground.
        Assert.Equal(meat + 6 + 4 + 6, backpack.meat);
        Assert.Equal(10f, backpack.skins);
        Assert.Equal(4, backpack.meat2);
        Assert.Equal(2, GameObject.FindGameObjectsWithTag("meat").Length);
        Assert.Contains("berry", AudioSource.played);

        simple_movement_script.spear = false;
        var given = Make("spear2", Vector3.zero, "spear2");
        // Staying in contact with a spear2 returns the spear and removes that object.
        man.SendMessage("OnTriggerStay", Add<Collider>(given));
        Engine.Step(0.1f);
        Assert.True(simple_movement_script.spear);
        Assert.False(given);
    }

    [Fact]
    public void FireSavesWarmsAndShowsItsTutorialOnce()
    {
        Spawn();
        man.transform.position = new Vector3(12.5f, 4.2f, -7.9f);
        backpack.skins = 3;
        backpack.meat = 9;
        var fire = Make("fire", man.transform.position, "fire");
        Touch(man, fire);
        // Touching a fire saves the position, furs, meat and room 1. The z of −7.9 stored as −7
        // shows the fraction is cut toward zero.
        Assert.Equal(new[] { 12, 7, -7, 3, 9, 1 }, new[] { "x", "y", "z", "coats", "meat", "room" }.Select(k => PlayerPrefs.GetInt(k)));
        Assert.Single(Named("saved(Clone)"));

        backpack.warmth = 60;
        backpack.stamina = 95;
        Engine.Step(0.1f);
        // Staying at the fire sets warmth to 100 and raises stamina.
        man.SendMessage("OnTriggerStay", fire.GetComponent<Collider>());
        Assert.Equal(100f, backpack.warmth);
        Assert.True(backpack.stamina > 95);
        Engine.Step(0.1f);
        var tut = GameObject.FindGameObjectsWithTag("tut").Single();
        Assert.Equal("tut_fire", tut.GetComponent<alert>().splash_texture.name);
        Object.Destroy(tut);
        Engine.Step(0.1f);
        // The fire tutorial appears once. After it is closed, a second stay shows none.
        man.SendMessage("OnTriggerStay", fire.GetComponent<Collider>());
        Assert.Empty(GameObject.FindGameObjectsWithTag("tut"));

        var picture = new Texture2D("saved picture");
        Add<show_saved>(Make("saved sign", Vector3.zero)).saved_texture = picture;
        Engine.Step(0.1f);
        // The saved sign draws its picture across the full screen width.
        Assert.Contains(GUI.drawn, d => d.texture == picture && d.rect.width == Screen.width);
    }

    [Fact]
    public void ColdDrainsWarmthThenStaminaAndLeavesTheRagdollAtZero()
    {
        Spawn(false);
        backpack.on = true;
        Run(1);
        // With the coat on, warmth falls by 1.02 × 1.1, about 1.12, in one second.
        Assert.Equal(100 - 1.02f * 1.1f, backpack.warmth, 2);
        backpack.on = false;
        backpack.cold_factor = 2;
        float w = backpack.warmth;
        Run(1);
        // Without the coat and with cold_factor 2, warmth falls 5 in one second.
        Assert.Equal(w - 5, backpack.warmth, 2);
        backpack.stamina = 40;
        Engine.Step(0.1f);
        // Warmth is held at or below stamina, here 40.
        Assert.True(backpack.warmth <= 40);

        backpack.skins = 80;
        backpack.meat = 70;
        backpack.warmth = 0.1f;
        backpack.stamina = 1.5f;
        // Once warmth hits zero, skins and meat are cut to 50 and stamina drains 1 a second, from
        // 1.5 to 0.5. In the next second it runs out, the player is destroyed and one ragdoll is
        // left.
        Run(1);
        Assert.Equal(50f, backpack.skins);
        Assert.Equal(50f, backpack.meat);
        Assert.Equal(0f, backpack.warmth);
        Assert.Equal(0.5f, backpack.stamina, 2);
        Run(1);
        Assert.False(man);
        Assert.Single(Named("ragdoll(Clone)"));
    }

    [Fact]
    public void CoatDropsAfterTheSoundAndIsTakenBackOnlyWithinReach()
    {
        Spawn();
        backpack.meat2 = backpack.skins2 = 2;
        Tap("space");
        // The drop sound plays first, and the coat appears only after the 0.8 s wait, at
        // (0,−0.3,0).
        Assert.Contains("drop", AudioSource.played);
        Assert.Empty(Named("coat(Clone)"));
        Run(0.8f);
        var coat = Named("coat(Clone)").Single();
        Assert.Equal(new Vector3(0, -0.3f, 0), coat.transform.position);
        Assert.False(backpack.on);
        // Dropping the coat empties the pockets used without it.
        Assert.Equal(0, backpack.meat2 + backpack.skins2);

        // At 10 units the coat is out of reach, but at 5 it is taken back.
        man.transform.position = new Vector3(10, 0, 0);
        Tap("space");
        Assert.True(coat);
        man.transform.position = new Vector3(5, 0, 0);
        Tap("space");
        Assert.False(coat);
        Assert.True(backpack.on);
    }

    [Fact]
    public void EatingTakesFoodAndReportsEventSixteen()
    {
        PlayerPrefs.SetInt("pid", 9);
        Spawn();
        backpack.meat = 5;
        backpack.stamina = 50;
        backpack.warmth = 50;
        Tap("q");
        Assert.Equal(4f, backpack.meat);
        // Eating takes one meat, saves the new count and adds more than 29 stamina and 9 warmth.
        Assert.Equal(4, PlayerPrefs.GetInt("meat"));
        Assert.True(backpack.stamina > 79 && backpack.warmth > 59);
        StepUntil(() => Received(16));

        backpack.stamina = backpack.warmth = 100;
        // At full stamina and warmth, nothing is eaten.
        Tap("q");
        Assert.Equal(4f, backpack.meat);

        backpack.on = false;
        backpack.stamina = 50;
        // Without the coat, only pocketed meat can be eaten. With none pocketed nothing happens,
        // and with two, both counts fall by one.
        Tap("q");
        Assert.Equal(4f, backpack.meat);
        backpack.meat2 = 2;
        Tap("q");
        Assert.Equal(3f, backpack.meat);
        Assert.Equal(1, backpack.meat2);
    }

    [Fact]
    public void ADogWithinReachHandsOverItsFood()
    {
        Spawn();
        var dog = Make("dog", new Vector3(5, 0, 0), "dog");
        // The dog's food is static. At 5 units the dog keeps it, and at 2 it hands it over as one
        // meat.
        dog_ai_script.mouth = 1;
        float meat = backpack.meat;
        Engine.Step(0.1f);
        Assert.Equal(1, dog_ai_script.mouth);
        dog.transform.position = new Vector3(2, 0, 0);
        Engine.Step(0.1f);
        Assert.Equal(0, dog_ai_script.mouth);
        Assert.Equal(meat + 1, backpack.meat);
    }

    [Fact]
    public void HintsShowOneAtATimeEachOnce()
    {
        Spawn(false);
        // Hint reads the only open hint's texture name. Close destroys it and waits two frames for
        // the next one.
        string Hint() => GameObject.FindGameObjectsWithTag("tut").Single().GetComponent<alert>().splash_texture.name;
        void Close() { Object.Destroy(GameObject.FindGameObjectsWithTag("tut").Single()); Engine.Steps(2, 0.01f); }
        backpack.warmth = 40;
        backpack.stamina = 80;
        Engine.Step(0.01f);
        Assert.Equal("tut_need_coat", Hint());
        // A second cause while a hint is open does not replace it. The hints then follow one by
        // one and never repeat.
        backpack.warmth = 3;
        Engine.Step(0.01f);
        Assert.Equal("tut_need_coat", Hint());
        Close();
        Assert.Equal("tut_froze", Hint());
        Close();
        Assert.Equal("tut_eat", Hint());
        Close();
        Engine.Step(0.01f);
        Assert.Empty(GameObject.FindGameObjectsWithTag("tut"));
    }

    [Fact]
    public void HudShowsColdBarsLabelsMapAndTutorial()
    {
        // A fixed screen size makes the map marker's pixel position checkable.
        Screen.width = 3200;
        Screen.height = 1800;
        Spawn(false);
        backpack.warmth = 15;
        backpack.meat = 5;
        backpack.skins = 3;
        Engine.Step(0.01f);
        // At warmth 15, the cold overlay is drawn at half opacity.
        Assert.Equal(0.5f, GUI.drawn.Single(d => d.texture == pack.cold_overlay).color.a, 2);
        // With the coat on, food shows meat out of 50. Without it, the label shows pocketed meat
        // out of 4.
        Assert.Contains(GUI.drawn, d => d.text == "Food: \n5/50");
        Assert.Contains(GUI.drawn, d => d.text == "Furs: 3");
        Assert.Contains(GUI.drawn, d => d.texture == pack.compass_tex);
        Assert.Contains(GUI.drawn, d => d.texture == pack.HUD_warmth_tile_texture);
        Assert.Contains(GUI.drawn, d => d.texture == pack.HUD_hp_tile_texture);

        backpack.on = false;
        backpack.meat2 = 2;
        backpack.skins2 = 1;
        backpack.warmth = 40;
        man.transform.position = new Vector3(-1000, 0, 0);
        // m shows the map and t the tutorial picture. The player marker for (−1000,0,0) must land
        // at (947, 1587).
        Input.Press("m");
        Input.Press("t");
        Engine.Step(0.01f);
        Assert.DoesNotContain(GUI.drawn, d => d.texture == pack.cold_overlay);
        Assert.Contains(GUI.drawn, d => d.text == "Food: \n2/4");
        Assert.Contains(GUI.drawn, d => d.text == "Furs: 1");
        Assert.Contains(GUI.drawn, d => d.texture == pack.map_texture);
        Rect marker = GUI.drawn.Single(d => d.texture == pack.man_texture).rect;
        Assert.Equal(947f, marker.x, 1);
        Assert.Equal(1587f, marker.y, 1);
        Assert.Contains(GUI.drawn, d => d.texture == pack.tut_texture);
    }

    [Fact]
    public void CameraEasesOverheadWithoutTheCoatAndBehindWithIt()
    {
        var target = Make("Man", new Vector3(10, 0, 10), "Player");
        var main = Make("Main Camera", new Vector3(0, 0, 0), "MainCamera");
        var over = Add<Camera>(main);
        var behindObj = Make("behind", new Vector3(10, 3, 5));
        behindObj.transform.rotation = Quaternion.Euler(0, 10, 0);
        var behind = Add<Camera>(behindObj);
        var follow = Add<camera_follow_script>(main);
        follow.target = target.transform;
        follow.cameraOver = over;
        follow.cameraBehind = behind;

        backpack.on = false;
        Engine.Step(0.02f);
        // Without the coat, the camera eases toward the target plus (0,12,−5), which is (10,12,5).
        // The first step covers a tenth of the way, from the origin to (1,1.2,0.5).
        Assert.Equal(new Vector3(1, 1.2f, 0.5f), main.transform.position);
        Assert.True(over.enabled && !behind.enabled);
        Engine.Steps(200, 0.02f);
        Assert.True(Vector3.Distance(new Vector3(10, 12, 5), main.transform.position) < 1e-3f);
        // After 200 steps it sits there pitched down 45°.
        Assert.Equal(45f, main.transform.eulerAngles.x, 1);

        backpack.on = true;
        main.transform.rotation = Quaternion.Euler(0, 350, 0);
        Engine.Step(0.02f);
        // With the coat on, yaw eases toward the behind camera's 10° the short way across 360. A
        // tenth of the 20° gap moves it from 350 to 352.
        Assert.Equal(352f, main.transform.eulerAngles.y, 1);
        Assert.True(over.enabled);
        Engine.Steps(200, 0.02f);
        // The overhead camera stays on until the ease finishes, and then the behind camera takes
        // over.
        Assert.True(!over.enabled && behind.enabled);
        // cycle brings an angle back into range by adding 360, so −190 becomes 170.
        Assert.Equal(170f, follow.cycle(-190));
    }
}
