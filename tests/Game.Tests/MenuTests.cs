/*
 * Tests the main menu, the splash and alert pop-ups, and events reported to the server. Menu
 * builds a main camera and the menu script. Click turns a GUI rect given in screen fractions into
 * a mouse press and release across two frames. Most tests first wait until the menu has stored a
 * pid from the server. They then check what GUI.drawn recorded, the level asked for, the stored
 * PlayerPrefs and the events the server received.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The menu, the pop-ups and event reporting through the server stand-in.
public class MenuTests : Scene
{
    /// <summary>
    /// Adds a main camera first, then the menu with its background texture, which later draw-order
    /// checks look for.
    /// </summary>
    static menu_script Menu()
    {
        Add<Camera>(Make("Main Camera", Vector3.zero, "MainCamera"));
        var menu = Add<menu_script>(Make("menu", Vector3.zero));
        menu.bg_texture = new Texture2D("menu background");
        return menu;
    }

    // Clicks with the mouse at the middle of a GUI rect given in screen fractions (y down).
    static void Click(float x, float y, float w, float h)
    {
        // GUI rects count y down from the top, but Input.mousePosition counts up, so the centre is
        // flipped. For example, NewGame's centre at 0.265 on a 1000-pixel screen becomes y = 735.
        Input.mousePosition = new Vector3(Screen.width * (x + w / 2), Screen.height - Screen.height * (y + h / 2), 0);
        // The press and release fall in separate 0.02 s frames, so the GUI sees a full click.
        Input.PressMouse(0);
        Engine.Step(0.02f);
        Input.ReleaseMouse(0);
        Engine.Step(0.02f);
    }

    /// <summary>
    /// The New Game button. Load sits at y 0.36 and Quit at 0.5 with the same x and size.
    /// </summary>
    static void NewGame() { Click(0.18f, 0.215f, 0.091f, 0.1f); }

    [Fact]
    public void VersionSevenShowsNoBannerAndThePlayerIdIsTheReplyPlusOne()
    {
        // The new pid must be one more than the number of ids the server had handed out before.
        int before = server.idsHandedOut;
        var menu = Menu();
        StepUntil(() => PlayerPrefs.HasKey("pid"));
        Assert.True(menu.current);
        Assert.DoesNotContain(GUI.drawn, d => d.text != null && d.text.Contains("outdated"));
        Assert.Contains(GUI.drawn, d => d.texture == menu.bg_texture);
        Assert.Equal(before + 1, PlayerPrefs.GetInt("pid"));
    }

    [Fact]
    public void OtherVersionShowsTheBannerWhoseClickOpensTheStudioPage()
    {
        // Any version other than the one the menu expects makes current false and shows the
        // banner.
        server.version = "6";
        var menu = Menu();
        StepUntil(() => PlayerPrefs.HasKey("pid"));
        Assert.False(menu.current);
        Engine.Step(0.02f);
        Assert.Contains(GUI.drawn, d => d.text != null && d.text.Contains("outdated build"));
        // The background must be drawn before the banner so the banner lies on top.
        Assert.True(GUI.drawn.FindIndex(d => d.texture == menu.bg_texture) < GUI.drawn.FindIndex(d => d.text != null && d.text.Contains("outdated build")));
        // Clicks the full-width strip across the top tenth of the screen, where the banner sits.
        Click(0, 0, 1, 0.1f);
        Assert.Equal("http://studio.example/iktsua", Application.urlOpened);
    }

    [Fact]
    public void ServerDownOnlyPrintsAndTheMenuStillWorks()
    {
        var output = new StringWriter();
        TextWriter console = Console.Out;
        // With the server stopped, the menu only writes to the console. Waiting for that output
        // shows the request has failed.
        server.Stop();
        try
        {
            Console.SetOut(output);
            var menu = Menu();
            StepUntil(() => output.ToString().Length > 0);
            Assert.True(menu.current);
            NewGame();
            Assert.Equal("Town", Application.loadedLevelName);
        }
        finally { Console.SetOut(console); server.Start(); }
        Assert.False(PlayerPrefs.HasKey("pid"));
        Assert.Empty(Engine.errors);
    }

    [Fact]
    public void NewGameResetsTheSaveDrawsASeedReportsEventOneAndLoadsTown()
    {
        Menu();
        StepUntil(() => PlayerPrefs.HasKey("pid"));
        PlayerPrefs.SetInt("bosskill", 3);
        PlayerPrefs.SetInt("lifestage", 2);
        PlayerPrefs.SetInt("tutorial", 4);
        NewGame();
        // Each key is read with a default of −1, so a missing key would show as −1 instead of
        // passing as 0.
        Assert.Equal(new[] { 1, 0, 0, -655, 17, 44, 0, 13, 0, 0 },
            new[] { "load", "tutorial", "room", "x", "y", "z", "coats", "meat", "lifestage", "bosskill" }.Select(k => PlayerPrefs.GetInt(k, -1)));
        Assert.InRange(PlayerPrefs.GetInt("seed"), 1, 999);
        // Town must be the only level asked for.
        Assert.Equal(new[] { "Town" }, Application.levelsAsked);
        StepUntil(() => Received(1));
    }

    [Fact]
    public void LoadGameReportsEventSixAndLoadsTheSavedRoom()
    {
        Menu();
        StepUntil(() => PlayerPrefs.HasKey("pid"));
        // Room 2 is saved, so loading goes to bear_fight.
        PlayerPrefs.SetInt("room", 2);
        Click(0.18f, 0.36f, 0.091f, 0.1f);
        Assert.Equal(1, PlayerPrefs.GetInt("load"));
        Assert.Equal("bear_fight", Application.loadedLevelName);
        StepUntil(() => Received(6));
    }

    [Fact]
    public void QuitReportsEventSevenAndQuitsAndEscapeQuits()
    {
        Menu();
        StepUntil(() => PlayerPrefs.HasKey("pid"));
        Click(0.18f, 0.5f, 0.091f, 0.1f);
        Assert.True(Application.quitAsked);
        StepUntil(() => Received(7));

        // Resets the engine so the escape check starts from a menu that has not already quit.
        Engine.Reset();
        Menu();
        Input.Press("escape");
        Engine.Step(0.02f);
        Assert.True(Application.quitAsked);
    }

    [Fact]
    public void PopUpsIgnoreInputForTenSecondsThenCloseOnAClickOrAKey()
    {
        var splash = Add<splash_screen_script>(Make("splash", Vector3.zero));
        splash.splash_texture = new Texture2D("splash");
        var alertObj = Make("alert", Vector3.zero, "tut");
        Add<alert>(alertObj).splash_texture = new Texture2D("hint");
        // At 9.5 seconds, a mouse press and the space key must both be ignored by the splash and
        // the alert.
        Run(9.5f);
        Input.mousePosition = new Vector3(10, 10, 0);
        Input.PressMouse(0);
        Input.Press("space");
        Engine.Step(0.1f);
        Input.ReleaseMouse(0);
        Input.Release("space");
        Assert.True(splash);
        Assert.True(alertObj);
        Assert.Contains(GUI.drawn, d => d.texture == splash.splash_texture);

        // Past ten seconds, one click closes both pop-ups, and closing the splash stores tutorial
        // 1.
        Run(1);
        Input.PressMouse(0);
        Engine.Step(0.1f);
        Assert.False(splash);
        Assert.Equal(1, PlayerPrefs.GetInt("tutorial"));
        Assert.False(alertObj);

        var hint = Make("alert", Vector3.zero, "tut");
        Add<alert>(hint);
        // The hint's ten seconds run from its own creation, and then any key, here q, closes it.
        Run(10.5f);
        Input.Press("q");
        Engine.Step(0.1f);
        Assert.False(hint);
    }

    [Fact]
    public void ScriptEventsReachTheServerWithTheStoredPid()
    {
        PlayerPrefs.SetInt("pid", 41);
        Add<send_field_event>(Make("field", Vector3.zero));
        StepUntil(() => Received(4));
    }
}
