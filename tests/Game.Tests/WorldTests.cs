/*
 * Checks talking and text boxes, the day cycle's light, cold, snow and fog, winter's food cost and
 * year change, the village's cold and move tutorial, and doors that save position and supplies to
 * PlayerPrefs before asking for a level. Results are read from static game fields, GUI.drawn,
 * Application.levelsAsked, tut-tagged alerts and events the shared server receives. That is why
 * the constructor's reset of those statics matters.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Talking, the day cycle, winter, the village and the doors.
public class WorldTests : Scene
{
    [Fact]
    public void TalkingShowsTheIconWithinSixteenAndAClickOpensTheTextBox()
    {
        // The camera at (0, 1, 0) and the old man at (0, 1, 10) are 10 apart, inside the range of
        // 16. Moving him to z 20 later puts him 20 away.
        var cam = Make("Main Camera", new Vector3(0, 1, 0), "MainCamera");
        Add<Camera>(cam);
        var oldman = Make("Oldman", new Vector3(0, 1, 10), "talkable");
        Add<Collider>(oldman);
        Add<what_do_i_have_to_say>(oldman).i_say = "Go north.";
        var talker = Add<talk_script>(Make("talker", Vector3.zero));
        talker.talkTex = new Texture2D("talk icon");
        var box = Prefab("textbox");
        Add<show_text>(box).slide = new Texture2D("slide");
        talker.textbox_prefab = box.transform;
        village_control.talked_to_chief = 0;

        Input.mousePosition = new Vector3(0, 0, 0);
        Engine.Step(0.1f);
        Assert.False(talker.can_talk);
        // A pointer at the screen corner misses the old man. At the centre of the screen it points
        // straight at him.
        Input.mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
        Engine.Step(0.1f);
        Assert.True(talker.can_talk);
        Assert.Contains(GUI.drawn, d => d.texture == talker.talkTex);
        // Hovering alone must copy his line into text_in_box and mark the chief as talked to.
        Assert.Equal("Go north.", talk_script.text_in_box);
        Assert.Equal(1, village_control.talked_to_chief);

        // The press is held through one step, then released, and must open exactly one text box.
        Input.PressMouse(0);
        Engine.Step(0.1f);
        Input.ReleaseMouse(0);
        var opened = Named("textbox(Clone)").Single();
        // While the box is open, movement is locked and the text replaces the talk icon.
        Engine.Step(0.1f);
        Assert.False(simple_movement_script.can_move);
        Assert.Contains(GUI.drawn, d => d.text == "Go north.");
        Assert.DoesNotContain(GUI.drawn, d => d.texture == talker.talkTex);
        // A second click closes the box and gives movement back.
        Input.PressMouse(0);
        Engine.Step(0.1f);
        Assert.False(opened);
        Assert.True(simple_movement_script.can_move);

        oldman.transform.position = new Vector3(0, 1, 20);
        Engine.Step(0.1f);
        Assert.False(talker.can_talk);
    }

    [Fact]
    public void DayCycleDimsAtDuskAndComesBackAtDawn()
    {
        var keeperObj = Make("time", Vector3.zero);
        var snow = Add<ParticleSystem>(keeperObj);
        var keeper = Add<time_keeper_script>(keeperObj);
        keeper.tut_map = new Texture2D("tut_map");
        var lamp = Add<Light>(Make("lamp", Vector3.zero, "light"));
        // The first half-second must put up a tut alert showing tut_map.
        Engine.Step(0.5f);
        Assert.Equal("tut_map", GameObject.FindGameObjectsWithTag("tut").Single().GetComponent<alert>().splash_texture.name);
        Object.Destroy(GameObject.FindGameObjectsWithTag("tut").Single());
        // Once the alert is destroyed, no new one appears, and 54 s in light and cold are
        // unchanged.
        Run(54);
        Assert.Empty(GameObject.FindGameObjectsWithTag("tut"));
        Assert.Equal(1f, lamp.intensity);
        Assert.Equal(1f, backpack.cold_factor);

        // Dusk arrives within the next 30 s: lower light, more cold, more than 10 snow particles
        // and fog ending before 300.
        Run(30, 0.5f);
        Assert.True(lamp.intensity < 1 && backpack.cold_factor > 1 && snow.emissionRate > 10 && RenderSettings.fogEndDistance < 300);
        float dusk = lamp.intensity;
        float duskCold = backpack.cold_factor;
        // Sixty more seconds must bring light back to 1 and cold into 1 to 1.2, with snow back to
        // 10.
        Run(60, 0.5f);
        Assert.True(lamp.intensity > dusk && backpack.cold_factor < duskCold);
        Assert.Equal(1f, lamp.intensity, 2);
        Assert.InRange(backpack.cold_factor, 1f, 1.2f);
        Assert.Equal(10f, snow.emissionRate, 0);

        // A whole dusk and dawn at 60 frames a second bring the cold back too.
        Run(600, 1 / 60f);
        Assert.InRange(backpack.cold_factor, 1f, 1.2f);
    }

    [Fact]
    public void WinterPaysFoodForANewYearAndFadesToWhiteAndBack()
    {
        var fader = Make("fader", Vector3.zero);
        var tex = Add<GUITexture>(fader);
        var fade = Add<screen_fade_script>(fader);
        // The texture's width must already equal the screen width before any step.
        Assert.Equal(Screen.width, tex.pixelInset.width);
        Run(5);
        Assert.Equal(Color.clear.a, tex.color.a);
        Assert.False(fade.sceneStarting);

        backpack.meat = 15;
        Run(46);
        // 51 s in, winter takes 10 meat, leaving 5 of 15, and advances the year to 2.
        Assert.Equal(5f, backpack.meat);
        Assert.Equal(2, screen_fade_script.year);
        float whitest = 0;
        // Records the highest alpha over 3 s, because the fade to white rises and falls inside
        // that window.
        for (int i = 0; i < 30; i++) { Engine.Step(0.1f); whitest = System.Math.Max(whitest, tex.color.a); }
        Assert.True(whitest > 0.9f);
        Run(5);
        Assert.Equal(0f, tex.color.a);

        backpack.meat = 10;
        // A further 50 s must take no more food and must not change the year.
        Run(50);
        Assert.Equal(10f, backpack.meat);
        Assert.Equal(2, screen_fade_script.year);
    }

    [Fact]
    public void VillageKeepsColdLowAndShowsTheMoveTutorialOnFirstPlay()
    {
        var village = Add<village_control>(Make("village", Vector3.zero));
        village.tut_move = new Texture2D("tut_move");
        village.wait_time = 2;
        Engine.Step(0.5f);
        // The first step must set cold to 0.25 and show the move tutorial. After wait_time 2 the
        // tutorial must go and "tutorial" must be saved as 1.
        Assert.Equal(0.25f, backpack.cold_factor);
        Assert.Contains(GUI.drawn, d => d.texture == village.tut_move);
        Run(2);
        Assert.DoesNotContain(GUI.drawn, d => d.texture == village.tut_move);
        Assert.Equal(1, PlayerPrefs.GetInt("tutorial"));
    }

    [Fact]
    public void OutOfTownLetsOnlyAGrownPlayerLeave()
    {
        PlayerPrefs.SetInt("pid", 3);
        var man = Player(Vector3.zero);
        var gate = Add<OutOfTown>(Make("gate", Vector3.zero));
        gate.tut_cant_leave = new Texture2D("tut_cant_leave");
        // Waits for event 2 under pid 3 before touching the gate.
        StepUntil(() => Received(2));
        Touch(gate.gameObject, man);
        // At lifestage 0 the gate must only show the can't-leave alert and load nothing.
        Assert.Equal("tut_cant_leave", GameObject.FindGameObjectsWithTag("tut").Single().GetComponent<alert>().splash_texture.name);
        Assert.Null(Application.loadedLevelName);

        PlayerPrefs.SetInt("lifestage", 1);
        backpack.skins = 4;
        backpack.meat = 6;
        Touch(gate.gameObject, man);
        // A grown player is saved at (1100, 10, 254) in room 1, with skins 4 as coats, meat 6, and
        // lifestage raised from 1 to 2.
        Assert.Equal(new[] { 1, 1, 1100, 10, 254, 4, 6, 2 }, new[] { "load", "room", "x", "y", "z", "coats", "meat", "lifestage" }.Select(k => PlayerPrefs.GetInt(k)));
        Assert.Equal("test_scene", Application.loadedLevelName);
    }

    [Fact]
    public void VillageDoorsReturnAtLifeStageThreeOnly()
    {
        var man = Player(Vector3.zero);
        var enter = Add<enter_village_script>(Make("enter", Vector3.zero));
        var door = Add<to_village_door>(Make("door", Vector3.zero));
        PlayerPrefs.SetInt("lifestage", 2);
        Touch(enter.gameObject, man);
        Touch(door.gameObject, man);
        // At lifestage 2 neither door may ask for a level.
        Assert.Empty(Application.levelsAsked);

        PlayerPrefs.SetInt("lifestage", 3);
        backpack.skins = 2;
        Touch(door.gameObject, man);
        Assert.Equal(new[] { 1, 0, -95, 5, 2994, 2 }, new[] { "load", "room", "x", "y", "z", "coats" }.Select(k => PlayerPrefs.GetInt(k)));
        Touch(enter.gameObject, man);
        // At lifestage 3, entering the village raises lifestage to 4. Both touches must ask for
        // Town.
        Assert.Equal(4, PlayerPrefs.GetInt("lifestage"));
        Assert.Equal(new[] { "Town", "Town" }, Application.levelsAsked);
    }

    [Fact]
    public void DoorsSaveThePlaceAndSuppliesAndLoadTheirScene()
    {
        PlayerPrefs.SetInt("pid", 5);
        var man = Player(Vector3.zero);
        var stranger = Make("fox", Vector3.zero, "fox");
        // Stored as 3 and 8, so the fractions are dropped: 3.7 becomes 3, not 4.
        backpack.skins = 3.7f;
        backpack.meat = 8.2f;
        // Sets the lifestage, adds door T, and checks that a fox-tagged object asks for no level.
        // Then it touches with the player and returns the level asked plus the saved values, with
        // -1 for missing keys. levelsAsked is cleared, so each call sees only its own door.
        string Door<T>(int lifestage = 0) where T : MonoBehaviour
        {
            PlayerPrefs.SetInt("lifestage", lifestage);
            var door = Add<T>(Make(typeof(T).Name, Vector3.zero));
            Touch(door.gameObject, stranger);
            Assert.Empty(Application.levelsAsked);
            Touch(door.gameObject, man);
            string asked = Application.levelsAsked.SingleOrDefault();
            Application.levelsAsked.Clear();
            return asked + ":" + string.Join(",", new[] { "load", "room", "x", "y", "z", "coats", "meat" }.Select(k => PlayerPrefs.GetInt(k, -1)));
        }
        Assert.Equal("bear_fight:1,2,192,87,303,3,8", Door<to_bear_script>());
        Assert.Equal("test_scene:1,1,1520,5,340,3,8", Door<leave_bear_door>());
        Assert.Equal("wooly_fight:1,3,-7,1,25,3,8", Door<to_wooly_door>());
        Assert.Equal("test_scene:1,1,2500,5,3431,3,8", Door<leave_wooly_script>());
        // At lifestage 1 this door asks no level and leaves the values saved by the previous door.
        Assert.Equal(":1,1,2500,5,3431,3,8", Door<enter_wooly_script>(1));
        Assert.StartsWith("wooly_fight:", Door<enter_wooly_script>(3));
        Add<send_field_event>(Make("field", Vector3.zero));
        // Waits until events 5, 9 and 4 have all arrived keyed by pid 5.
        StepUntil(() => Received(5) && Received(9) && Received(4));
    }
}
