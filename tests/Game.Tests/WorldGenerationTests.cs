/*
 * Builds a biomeGenerator from a seed kept in PlayerPrefs and a small fixed set of prefabs and
 * mappings. Tests check what appears after a few steps: terrain, an 8 by 8 biome grid, placed
 * objects, spawners, glaciers, snow and each biome's cold. Other tests check spawner timing, caps,
 * dormancy and range, and how jump_to_ground_Script places objects on terrain, on drift, or
 * removes them.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// World generation, the spawner and the ground.
public class WorldGenerationTests : Scene
{
    /// <summary>
    /// The expected backpack.cold_factor for each biome type. The test only looks up the DeepSnow
    /// or Blizzard cell it moves onto.
    /// </summary>
    static readonly Dictionary<EBiomeTypes, float> cold = new Dictionary<EBiomeTypes, float> {
        { EBiomeTypes.Tundra, 0.9f }, { EBiomeTypes.Sea, 1f }, { EBiomeTypes.Blizzard, 1.5f }, { EBiomeTypes.Glacier, 1f },
        { EBiomeTypes.Rocky, 1f }, { EBiomeTypes.DeepSnow, 1.2f }, { EBiomeTypes.FrozenLakeRiver, 1f } };

    static biomeGenerator Generator(int seed)
    {
        // Stored before the component is added, so generation reads this seed.
        PlayerPrefs.SetInt("seed", seed);
        var go = Make("generator", new Vector3(0, 50, 0));
        var gen = Add<biomeGenerator>(go);
        gen.terrain_prefab = PrefabT("terrain", "terrain");
        gen.glacier_prefab = PrefabT("glacier");
        gen.treefab = PrefabT("tree");
        gen.baby_treefab = PrefabT("babytree");
        gen.snow_make_prefab = PrefabT("snow");
        gen.load_texture = new Texture2D("loading");
        // 8 rows by 8 columns gives the 64 biomes that the test asserts.
        gen.biomeRows = gen.biomeColumns = 8;
        gen.mapSize = new Rect(-1000, 0, 4000, 4000);
        gen.numObjects = 40;
        gen.numSpawners = 10;
        gen.numClumpers = 3;
        gen.blacklistedAreas = new Rect[0];
        gen.objectMappings = new[] {
            new BiomeObjectMapItem { type = EObjectTypes.BushDead, @object = PrefabT("bush") },
            new BiomeObjectMapItem { type = EObjectTypes.Rocks1, @object = PrefabT("rock") } };
        gen.enemyMappings = new[] { new BiomeEnemyMapItem { type = EEnemyTypes.Fox, @object = PrefabT("foxspawner") } };
        return gen;
    }

    [Fact]
    public void GeneratorLaysTheWorldBehindTheLoadingPicture()
    {
        var gen = Generator(42);
        // For the first four steps only the loading picture is drawn, and no terrain exists yet.
        Engine.Steps(4, 0.1f);
        Assert.Contains(GUI.drawn, d => d.texture == gen.load_texture);
        Assert.Empty(Named("terrain(Clone)"));

        // The fifth step must build the whole world without logging errors.
        Engine.Step(0.1f);
        Assert.Empty(Engine.errors);
        Assert.Equal(20, Named("terrain(Clone)").Length);
        Assert.Equal(64, biomeGenerator.biomes.Length);
        Assert.Equal(40, gen.objects.Count);
        Assert.Equal(gen.objects.Count(o => o.Key == EObjectTypes.BushDead), Named("bush(Clone)").Length);
        int rocks = gen.objects.Count(o => o.Key == EObjectTypes.Rocks1);
        // Each Rocks1 entry is expected to place a clump of 3 to 8 rocks.
        Assert.InRange(Named("rock(Clone)").Length, 3 * rocks, 8 * rocks);
        Assert.Equal(gen.spawners.Count(s => s.Key == EEnemyTypes.Fox), Named("foxspawner(Clone)").Length);
        // Types without an entry in objectMappings must still be recorded in gen.objects.
        Assert.Contains(gen.objects, o => o.Key != EObjectTypes.BushDead && o.Key != EObjectTypes.Rocks1);
        Assert.Contains(biomeGenerator.biomes.Cast<Biome>(), b => b.biomeType == EBiomeTypes.Village);
        int glaciers = biomeGenerator.biomes.Cast<Biome>().Count(b => b.biomeType == EBiomeTypes.Glacier);
        Assert.Equal(glaciers, Named("glacier(Clone)").Length);
        Assert.Single(Named("snow(Clone)"));

        Engine.Step(0.1f);
        // One step after the world is built, the loading picture must be gone.
        Assert.DoesNotContain(GUI.drawn, d => d.texture == gen.load_texture);

        // Moved onto a cell, the next snowfall takes that cell's cold.
        Biome cell = biomeGenerator.biomes.Cast<Biome>().First(b => b.biomeType == EBiomeTypes.DeepSnow || b.biomeType == EBiomeTypes.Blizzard);
        // The cell's 2D position maps to world x and z, and the height 50 is kept.
        gen.transform.position = new Vector3(cell.position.x, 50, cell.position.y);
        // Four seconds are expected to bring at least one new snowfall carrying that cell's cold.
        Run(4);
        Assert.Equal(cold[cell.biomeType], backpack.cold_factor);
        Assert.True(Named("snow(Clone)").Length >= 2);
    }

    [Fact]
    public void PlacedObjectsMostlyComeFromTheirNearestCell()
    {
        var gen = Generator(42);
        gen.numObjects = 300;
        Engine.Steps(5, 0.1f);
        Biome Nearest(Vector2 p) { return biomeGenerator.biomes.Cast<Biome>().OrderBy(b => Vector2.Distance(b.position, p)).First(); }
        // Counts placed objects whose type is allowed by the template of the nearest cell. The
        // test needs more than 180 of 300, which is 60%.
        int matching = gen.objects.Count(o => gen.biomeTemplateDictionary.First(t => t.type == Nearest(o.Value).biomeType).objects.Any(x => x.objectType == o.Key));
        Assert.True(matching > 180, matching + " of 300");
    }

    [Fact]
    public void SameSeedGivesTheSameWorld()
    {
        string World(int seed)
        {
            // Reset so objects from the previous call cannot enter the compared string.
            Engine.Reset();
            var gen = Generator(seed);
            Engine.Steps(5, 0.1f);
            // Covers biomes, placed objects and every scene object's name, position and scale, so
            // any difference in layout changes the string.
            return string.Join(";", biomeGenerator.biomes.Cast<Biome>().Select(b => b.biomeType + "@" + b.position))
                + string.Join(";", gen.objects.Select(o => o.Key + "@" + o.Value))
                + string.Join(";", Engine.SceneObjects().Select(g => g.name + g.transform.position + g.transform.localScale));
        }
        string a = World(7);
        Assert.Equal(a, World(7));
        Assert.NotEqual(a, World(8));
    }

    [Fact]
    public void SpawnerWorksInItsWindowUpToItsMaxThenSleepsForYears()
    {
        var player = Player(new Vector3(0, 0, 0));
        var sp = Add<spawner>(Make("spawner", new Vector3(100, 0, 0)));
        sp.enemy_prefab = Prefab("wolf");
        sp.average_spawn_time = 1;
        sp.random_spawn_time = 0;
        sp.max_spawned = 2;
        sp.years_to_go_dormant = 2;

        // With one spawn per second and max_spawned 2, three seconds give two wolves, and the next
        // five add none.
        Run(3);
        Assert.Equal(2, Named("wolf(Clone)").Length);
        Run(5);
        Assert.Equal(2, Named("wolf(Clone)").Length);

        // One year on, the spawner is still dormant. After two years one more wolf must come
        // within 1.5 s, beyond the earlier cap of 2.
        screen_fade_script.year += 1;
        Run(3);
        Assert.Equal(2, Named("wolf(Clone)").Length);
        screen_fade_script.year += 1;
        Run(1.5f);
        Assert.Equal(3, Named("wolf(Clone)").Length);
        var spawned = Named("wolf(Clone)")[2].transform.position;
        // The new wolf must lie within the spawner's range, allowing 1e-3 for float error.
        Assert.True(Vector3.Distance(spawned, sp.transform.position) <= sp.range + 1e-3f, spawned + " " + sp.transform.position);

        // Too near (squared distance 3500) or too far (100000): nothing more comes.
        player.transform.position = new Vector3(60, 0, 0);
        Run(3);
        player.transform.position = new Vector3(500, 0, 0);
        Run(3);
        Assert.Equal(3, Named("wolf(Clone)").Length);
    }

    GameObject Ground(string tag, float top)
    {
        // The centre sits 1 below top and the height scale is 2, so the top face is at top. For
        // example, top 10 spans y 8 to 10.
        var g = Make(tag, new Vector3(0, top - 1, 0), tag);
        g.transform.localScale = new Vector3(100, 2, 100);
        Add<Collider>(g);
        return g;
    }

    [Fact]
    public void JumpToGroundLandsOnTerrainOrDriftElseIsRemoved()
    {
        Ground("terrain", 10);
        var rock = Make("rock", new Vector3(0, 60, 0));
        Add<jump_to_ground_Script>(rock).offset_y = 0.5f;
        var drift = Make("drift-thing", new Vector3(300, 60, 0));
        // The drift box is centred at 19 with height 2, so its top is at 20, where drift-thing
        // must land.
        Make("drift", new Vector3(300, 19, 0), "drift").AddComponent<Collider>().transform.localScale = new Vector3(10, 2, 10);
        Add<jump_to_ground_Script>(drift);
        var lost = Make("lost", new Vector3(600, 60, 0));
        Add<jump_to_ground_Script>(lost);
        Engine.Step(0.1f);
        // It lands on the terrain top at 10 plus offset_y 0.5.
        Assert.Equal(10.5f, rock.transform.position.y, 3);
        Assert.Equal(20f, drift.transform.position.y, 3);
        // With no ground under x 600, the object must be removed.
        Assert.False(lost);

        Engine.Reset();
        // With the terrain top at 85 instead of 10, an object falling from 200 must also be
        // removed.
        Ground("terrain", 85);
        var high = Make("high", new Vector3(0, 200, 0));
        Add<jump_to_ground_Script>(high);
        Engine.Step(0.1f);
        Assert.False(high);
    }
}
