// The start: does the engine's part for the game's scripts. It runs the server stand-in, makes the
// menu scene and clicks New Game, then makes the scene that New Game asked for and walks in it.
using System;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Example
{
    static Transform Placeholder(string name, string tag = "Untagged") { return Engine.Prefab(name, tag).transform; }

    static void StepUntil(Func<bool> done)
    {
        for (int i = 0; i < 500 && !done(); i++) { Engine.Step(0.02f); Thread.Sleep(5); }
    }

    public static void Main()
    {
        var server = new Butler.Server(18918);
        server.Start();
        Environment.SetEnvironmentVariable("HTTP_PROXY", "http://127.0.0.1:18918");
        Engine.Reset();

        // The menu scene.
        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var menu = new GameObject("menu").AddComponent<menu_script>();
        menu.bg_texture = new Texture2D("menu background");
        StepUntil(() => PlayerPrefs.HasKey("pid"));
        Input.mousePosition = new Vector3(Screen.width * 0.2255f, Screen.height * (1 - 0.265f), 0);
        Input.PressMouse(0);
        Engine.Step(0.02f);
        Input.ReleaseMouse(0);
        Console.WriteLine("menu: version current = " + menu.current + ", pid = " + PlayerPrefs.GetInt("pid") + ", asked for " + Application.loadedLevelName);

        // The scene that New Game asked for.
        Engine.ClearScene();
        var man = new GameObject("Man") { tag = "Player" };
        man.AddComponent<Collider>();
        var move = man.AddComponent<simple_movement_script>();
        move.spear_prefab = Placeholder("spear", "spear").gameObject;
        move.saved_prefab = Placeholder("saved").gameObject;
        simple_movement_script.step_snd = new AudioClip("step", 0.5f);
        var pack = man.AddComponent<backpack>();
        pack.rag_prefab = Placeholder("ragdoll").gameObject;
        pack.coat_prefab = Placeholder("coat", "cloak").gameObject;
        foreach (var f in typeof(backpack).GetFields().Where(f => typeof(Texture).IsAssignableFrom(f.FieldType)))
            f.SetValue(pack, new Texture2D(f.Name));

        var aimer = new GameObject("aimer");
        new GameObject("Aimer").AddComponent<Renderer>().transform.parent = aimer.transform;
        aimer.AddComponent<mouse_follow>();
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        var follow = cam.AddComponent<camera_follow_script>();
        follow.target = man.transform;
        follow.cameraOver = cam.AddComponent<Camera>();
        follow.cameraBehind = new GameObject("behind camera") { tag = "MainCamera" }.AddComponent<Camera>();

        var world = new GameObject("world").AddComponent<biomeGenerator>();
        world.terrain_prefab = Placeholder("terrain", "terrain");
        world.glacier_prefab = Placeholder("glacier");
        world.treefab = Placeholder("tree");
        world.baby_treefab = Placeholder("baby tree");
        world.snow_make_prefab = Placeholder("snow");
        world.load_texture = new Texture2D("loading");
        world.biomeRows = world.biomeColumns = 8;
        world.mapSize = new Rect(-1000, 0, 4000, 4000);
        world.numObjects = 30;
        world.numSpawners = 8;
        world.numClumpers = 3;
        world.blacklistedAreas = new Rect[0];
        world.objectMappings = new[] { new BiomeObjectMapItem { type = EObjectTypes.Rocks1, @object = Placeholder("rock") } };
        world.enemyMappings = new[] { new BiomeEnemyMapItem { type = EEnemyTypes.Fox, @object = Placeholder("fox spawner") } };

        var fox = new GameObject("fox") { tag = "fox" };
        fox.transform.position = new Vector3(-640, 17, 60);
        fox.AddComponent<Animation>();
        fox.AddComponent<fox_ai_script>();

        Input.Press("w");
        for (int i = 0; i < 150; i++) Engine.Step(0.02f);
        Input.Release("w");
        Engine.Step(0.02f);

        Console.WriteLine("on screen:");
        foreach (var d in GUI.drawn) Console.WriteLine("  " + d);
        Console.WriteLine("player at " + man.transform.position + ", fox " + fox.GetComponent<Animation>().current);
        Console.WriteLine("warmth " + backpack.warmth.ToString("F1") + ", stamina " + backpack.stamina.ToString("F1") + ", food " + backpack.meat + ", furs " + backpack.skins);
        Console.WriteLine("saved: " + string.Join(", ", new[] { "load", "room", "x", "y", "z", "coats", "meat", "seed", "pid" }.Select(k => k + "=" + PlayerPrefs.GetInt(k))));
        Console.WriteLine("server events: " + string.Join(", ", server.events.Select(e => "p=" + e.Key + " e=" + e.Value)));
        Console.WriteLine("scene asked for: " + (Application.loadedLevelName ?? "none"));
        server.Stop();
    }
}
