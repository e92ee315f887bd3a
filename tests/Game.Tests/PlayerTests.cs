using System.Linq;
using UnityEngine;
using Xunit;

// J7-J18: the player as the game's scene holds it.
public class PlayerTests : Scene
{
    GameObject man;
    backpack pack;
    simple_movement_script move;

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
            simple_movement_script.step_snd = new AudioClip("step", 0.5f);
        }
        pack = Add<backpack>(man);
        pack.rag_prefab = Prefab("ragdoll");
        pack.coat_prefab = Prefab("coat", "cloak");
        pack.drop_snd = new AudioClip("drop", 0.5f);
        foreach (var f in typeof(backpack).GetFields().Where(f => f.FieldType == typeof(Texture) || f.FieldType == typeof(Texture2D)))
            f.SetValue(pack, new Texture2D(f.Name));
    }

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
        foreach (var (k, v) in new[] { ("load", 1), ("x", 10), ("y", 5), ("z", 20), ("coats", 7), ("meat", 3) }) PlayerPrefs.SetInt(k, v);
        Spawn();
        Engine.Step(0.1f);
        Assert.Equal(new Vector3(10, 7, 20), man.transform.position);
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
        Assert.Equal(99.5f, backpack.stamina, 3);
        Assert.Equal(50 + 2.5f - 1.02f, backpack.warmth, 2);
        Assert.True(man.audio.isPlaying);
        Input.Release("w");
        Engine.Step(0.1f);
        Assert.False(man.audio.isPlaying);
        Tap("escape");
        Assert.Equal("menu", Application.loadedLevelName);
    }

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
        backpack.on = false;
        Input.PressMouse(0);
        Run(0.3f);
        Input.ReleaseMouse(0);
        Run(1);
        Assert.Empty(Named("spear(Clone)"));
        Assert.True(simple_movement_script.can_move);
        Assert.Equal(0f, simple_movement_script.range);

        Input.PressMouse(0);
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
        Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        Engine.Step(0.02f);
        Assert.True(dot.renderer.enabled == !backpack.on);
        Assert.True((mouse_follow.aim_point - new Vector3(0, 1, 0)).magnitude < 0.01f);
        Input.mousePosition = new Vector3(Screen.width * 0.75f, Screen.height / 2f, 0);
        Engine.Step(0.02f);
        Assert.True(mouse_follow.aim_point.x > 1 && System.Math.Abs(mouse_follow.aim_point.y - 1) < 1e-4f);

        Vector3 aim = mouse_follow.aim_point;
        var spear = ThrownSpear();
        Vector3 p0 = spear.transform.position;
        Run(0.5f, 0.01f);
        Assert.Contains("throw", AudioSource.played);
        Vector3 step = spear.transform.position - p0, toAim = aim - p0;
        Assert.InRange(step.magnitude, 15.5f, 16.1f);
        Assert.True(System.Math.Abs(step.x * toAim.z - step.z * toAim.x) < 0.01f * step.magnitude * toAim.magnitude);
        Assert.True(step.y < 0);
        var terrain = Make("terrain", new Vector3(0, -1, 0), "terrain");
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
        Run(25.9f, 0.005f);
        Assert.True(spear);
        Assert.False(simple_movement_script.spear);
        Run(0.2f, 0.005f);
        Assert.False(spear);
        Assert.True(simple_movement_script.spear);
    }
}
