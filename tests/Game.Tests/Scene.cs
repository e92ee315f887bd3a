/*
 * Gives every test class one shared server and, before each test, a freshly reset world whose
 * static game state always starts from the same values. Tests build objects with Make, Add and
 * Prefab. They advance time with Engine.Step, Run or StepUntil, and deliver trigger or collision
 * messages with Touch and Hit. The server and the statics are shared by all tests, so the assembly
 * attribute turns off parallel runs.
 */
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Does the host's part for the tests: a fresh world before each test, objects made as a scene
// would hold them, frames stepped, and touches delivered.
public abstract class Scene
{
    // The server stand-in, on the port that test.runsettings' HTTP_PROXY names.
    protected static readonly Butler.Server server = StartServer();
    /// <summary>
    /// Runs once, when Scene's statics are first initialised, so all derived test classes share one
    /// started server.
    /// </summary>
    static Butler.Server StartServer() { var s = new Butler.Server(18917); s.Start(); return s; }

    /// <summary>
    /// xUnit builds a new instance for each test, so this resets shared state before every test.
    /// Nothing is restored after a test.
    /// </summary>
    protected Scene()
    {
        server.version = "7";
        // Locked because Received reads the same collection under this lock. Without the clear,
        // events from an earlier test would satisfy a later Received.
        lock (server.events) server.events.Clear();
        Engine.Reset();
        backpack.on = true;
        backpack.cold_factor = 1f;
        backpack.meat = 10f;
        backpack.skins = 0;
        backpack.meat2 = backpack.skins2 = 0;
        simple_movement_script.spear = simple_movement_script.can_move = true;
        simple_movement_script.fire_shown = false;
        screen_fade_script.year = 1;
        dog_ai_script.mouth = 0;
    }

    protected static void StepUntil(Func<bool> done)
    {
        // Polls at most 500 steps of 0.02 s, which is 10 simulated seconds. The 5 ms sleep gives
        // other threads real time between steps. The final assert turns a timeout into a test
        // failure.
        for (int i = 0; i < 500 && !done(); i++) { Engine.Step(0.02f); Thread.Sleep(5); }
        Assert.True(done());
    }

    // The server got event e from the stored pid.
    protected static bool Received(int e) { lock (server.events) return server.events.Any(x => x.Value == e && x.Key == PlayerPrefs.GetInt("pid")); }

    protected static GameObject Make(string name, Vector3 position, string tag = "Untagged")
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.position = position;
        return go;
    }

    protected static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

    protected static GameObject Prefab(string name, string tag = "Untagged") { return Engine.Prefab(name, tag); }

    protected static Transform PrefabT(string name, string tag = "Untagged") { return Prefab(name, tag).transform; }

    protected static void Run(float seconds, float dt = 0.1f)
    {
        // The 1e-4 margin stops float drift from adding one more step. For example, Run(4.8f) at
        // 0.1 takes exactly 48 steps.
        for (float t = 0; t < seconds - 1e-4f; t += dt) Engine.Step(dt);
    }

    /// <summary>
    /// Delivered at once, with no step needed. If other has no Collider, one is added and stays on
    /// it.
    /// </summary>
    protected static void Touch(GameObject target, GameObject other) { target.SendMessage("OnTriggerEnter", other.GetComponent<Collider>() ?? other.AddComponent<Collider>()); }

    protected static void Hit(GameObject target, GameObject other) { target.SendMessage("OnCollisionEnter", new Collision(other)); }

    /// <summary>
    /// Matches exact names only, so instantiated copies must be asked for with their "(Clone)"
    /// suffix.
    /// </summary>
    protected static GameObject[] Named(string name) { return Engine.SceneObjects().Where(g => g.name == name).ToArray(); }

    protected static GameObject Player(Vector3 position)
    {
        // The Collider lets Touch pass the player's own collider without adding one.
        var man = Make("Man", position, "Player");
        Add<Collider>(man);
        return man;
    }
}
