/*
 * Builds a seeded snowy world over several frames, then keeps spawning snow effects and setting
 * the player's cold factor from the biome nearest this object. Update counts frames in generated.
 * On the fifth frame it lays terrain tiles and calls GenerateBiomeGrid, which fills the static
 * biomes grid and the objects and spawners lists. It then instantiates glaciers, trees, objects
 * and spawners from that data and sets generated to 6. GenerateBiomeGrid chooses each cell's type,
 * then places points with GetValidPlacementPosition, which pulls random points toward clumpers,
 * and with SelectRandomClosestBiome, which picks a template from one of the three nearest cells.
 * OnGUI covers the screen with a loading texture until generation is done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class biomeGenerator : MonoBehaviour {
	public Transform terrain_prefab;
	public Transform glacier_prefab;
	public Transform treefab;
	public Transform baby_treefab;
	public Transform snow_make_prefab;
	/// <summary>
	/// Seconds until the next snow effect. Start resets it to 0, and Update refills it from the
	/// cold factor after each spawn.
	/// </summary>
	public float snow_make_timer = 10f;
	/// <summary>
	/// One template per biome type, each with weight 1 and an empty conflict list, so the neighbor
	/// filter in GenerateBiomeGrid removes nothing and cell types are drawn uniformly. Village
	/// lists no enemies, so no spawner is placed where it is chosen.
	/// </summary>
	public BiomeTemplate[] biomeTemplateDictionary = new BiomeTemplate[]{
		new BiomeTemplate(EBiomeTypes.Tundra,
			new BiomeEnemy[]{ new BiomeEnemy(EEnemyTypes.Yak, 1), new BiomeEnemy(EEnemyTypes.Fox, 1), new BiomeEnemy(EEnemyTypes.Bear, 1), new BiomeEnemy(EEnemyTypes.Moose, 1) },
			new BiomeObject[]{ new BiomeObject(EObjectTypes.BushDead, 1), new BiomeObject(EObjectTypes.BushLive, 1), new BiomeObject(EObjectTypes.Rocks1, 1), new BiomeObject(EObjectTypes.Rocks2, 1), new BiomeObject(EObjectTypes.Rocks3, 1) },
			1, new EBiomeTypes[0]),
		new BiomeTemplate(EBiomeTypes.Sea,
			new BiomeEnemy[]{ new BiomeEnemy(EEnemyTypes.Seal, 1), new BiomeEnemy(EEnemyTypes.Walrus, 1), new BiomeEnemy(EEnemyTypes.Penguin, 1) },
			new BiomeObject[]{ new BiomeObject(EObjectTypes.BushDead, 1), new BiomeObject(EObjectTypes.IceFloe, 1), new BiomeObject(EObjectTypes.Water, 1) },
			1, new EBiomeTypes[0]),
		new BiomeTemplate(EBiomeTypes.Blizzard,
			new BiomeEnemy[]{ new BiomeEnemy(EEnemyTypes.Bear, 1), new BiomeEnemy(EEnemyTypes.Yak, 1), new BiomeEnemy(EEnemyTypes.Moose, 1) },
			new BiomeObject[]{ new BiomeObject(EObjectTypes.Snow, 1), new BiomeObject(EObjectTypes.Rocks1, 1), new BiomeObject(EObjectTypes.Rocks2, 1) },
			1, new EBiomeTypes[0]),
		new BiomeTemplate(EBiomeTypes.Glacier,
			new BiomeEnemy[]{ new BiomeEnemy(EEnemyTypes.Leopard, 1) },
			new BiomeObject[]{ new BiomeObject(EObjectTypes.Ice, 1) },
			1, new EBiomeTypes[0]),
		new BiomeTemplate(EBiomeTypes.Rocky,
			new BiomeEnemy[]{ new BiomeEnemy(EEnemyTypes.Leopard, 1), new BiomeEnemy(EEnemyTypes.Fox, 1), new BiomeEnemy(EEnemyTypes.Wolf, 1) },
			new BiomeObject[]{ new BiomeObject(EObjectTypes.BushDead, 1), new BiomeObject(EObjectTypes.Rocks1, 1), new BiomeObject(EObjectTypes.Rocks2, 1), new BiomeObject(EObjectTypes.Rocks3, 1), new BiomeObject(EObjectTypes.Rocks4, 1) },
			1, new EBiomeTypes[0]),
		new BiomeTemplate(EBiomeTypes.DeepSnow,
			new BiomeEnemy[]{ new BiomeEnemy(EEnemyTypes.Yak, 1), new BiomeEnemy(EEnemyTypes.Fox, 1) },
			new BiomeObject[]{ new BiomeObject(EObjectTypes.Snow, 1) },
			1, new EBiomeTypes[0]),
		new BiomeTemplate(EBiomeTypes.FrozenLakeRiver,
			new BiomeEnemy[]{ new BiomeEnemy(EEnemyTypes.Fox, 1), new BiomeEnemy(EEnemyTypes.Penguin, 1), new BiomeEnemy(EEnemyTypes.Wolf, 1) },
			new BiomeObject[]{ new BiomeObject(EObjectTypes.BushLive, 1), new BiomeObject(EObjectTypes.Ice, 1) },
			1, new EBiomeTypes[0]),
		new BiomeTemplate(EBiomeTypes.Village,
			new BiomeEnemy[0],
			new BiomeObject[]{ new BiomeObject(EObjectTypes.BushLive, 1), new BiomeObject(EObjectTypes.Igloo, 1), new BiomeObject(EObjectTypes.Rocks1, 1) },
			1, new EBiomeTypes[0])
	};
	/// <summary>
	/// Lookups from object type to prefab. Update skips any placed object whose type has no entry
	/// here.
	/// </summary>
	public BiomeObjectMapItem[] objectMappings;
	/// <summary>
	/// Lookups from enemy type to prefab. Spawners whose type has no entry are skipped in Update.
	/// </summary>
	public BiomeEnemyMapItem[] enemyMappings;
	/// <summary>
	/// Seeds UnityEngine.Random before the grid is built. Start replaces the inspector value with
	/// the saved "seed" preference, which defaults to 0.
	/// </summary>
	public int seed;
	/// <summary>
	/// Shared by all instances and not serialized. The first index runs along x up to biomeRows,
	/// and the second runs along y up to biomeColumns.
	/// </summary>
	[NonSerialized()]
	public static Biome[,] biomes;
	/// <summary>
	/// Cells per row along x. Update reads a fixed 8 by 8 block, so both counts must be at least 8.
	/// SelectRandomClosestBiome needs at least three cells in all.
	/// </summary>
	public int biomeRows;
	public int biomeColumns;
	/// <summary>
	/// Area that holds the cell positions and every random placement point.
	/// </summary>
	public Rect mapSize;
	public int numSpawners;
	public int numObjects;
	/// <summary>
	/// Number of attraction points created before placement. With zero, placement stays uniformly
	/// random.
	/// </summary>
	public int numClumpers;
	public System.Collections.Generic.List<KeyValuePair<EEnemyTypes, Vector2>> spawners;
	public System.Collections.Generic.List<KeyValuePair<EObjectTypes, Vector2>> objects;
	/// <summary>
	/// A point inside any of these rects is redrawn, so together they must leave part of the map
	/// free or placement never ends.
	/// </summary>
	public Rect[] blacklistedAreas;
	private System.Collections.Generic.List<BiomeObjectClumper> clumpers;
	/// <summary>
	/// Frame counter for the staged start. It counts up on each Update, generation runs when it
	/// reaches 5, and 6 marks completion and hides the loading screen.
	/// </summary>
	public int generated;
	public Texture2D load_texture;
	private UnityEngine.Random biomeRng;
	public virtual void Start() {
		this.generated = 0;
		this.seed = PlayerPrefs.GetInt("seed", 0);
		this.snow_make_timer = 0;
	}
	
	public virtual void OnGUI() {
		GUI.depth = 0;
		// The loading texture is drawn on every GUI pass until generation completes.
		if(this.generated != 6)
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), this.load_texture, ScaleMode.StretchToFill, true, 10f);
	}
	
	public virtual void Update() {
		int i;
		int j;
		double treeCount;
		int treeIndex;
		Transform tree;
		float extraScale;
		Vector3 treeScale;
		Transform babyTree;
		Transform smallerBabyTree;
		KeyValuePair<EObjectTypes, Vector2> objectItem;
		BiomeObjectMapItem biomeObjectMapItem;
		double rockCount;
		int rockIndex;
		Transform rock;
		IEnumerator objectEnumerator;
		KeyValuePair<EEnemyTypes, Vector2> spawnerItem;
		BiomeEnemyMapItem biomeEnemyMapItem;
		IEnumerator spawnerEnumerator;
		Biome nearestBiome;
		float nearestSqrDistance;
		Vector2 toCell;
		if(this.generated != 6)
		this.generated++;
		// Generation runs in the fifth Update, after the loading texture has been shown in the
		// earlier frames.
		if(this.generated == 5) {
			// Twenty terrain tiles 1600 apart: four along x from -1600 to 3200 and five along z
			// from -1600 to 4800.
			for(i = -1; (i < 3); i++) {
				for(j = -1; (j < 4); j++) {
					UnityEngine.Object.Instantiate(this.terrain_prefab, new Vector3(i * 1600, 1, j * 1600), Quaternion.Euler(-90, 180, 0));
				}
			}
			this.GenerateBiomeGrid();
			// These loops read a fixed 8 by 8 block of cells, not biomeRows by biomeColumns.
			for(i = 0; (i < 8); i++) {
				for(j = 0; (j < 8); j++) {
					if(biomes[i, j].biomeType == EBiomeTypes.Glacier)
					UnityEngine.Object.Instantiate(this.glacier_prefab, new Vector3(biomes[i, j].position.x, 0, biomes[i, j].position.y), Quaternion.Euler(0, UnityEngine.Random.Range(0, 360), 0));
					if(biomes[i, j].biomeType == EBiomeTypes.Tundra) {
						// Tundra cells further north get fewer trees. A random count of 8 to 13 is
						// scaled by 1 - y/4100. For y 2050 and a count of 10, that gives 5 trees.
						// At y 4100 or more, no trees are made.
						treeCount = (1 - (biomes[i, j].position.y / 4100)) * System.Math.Round((double)UnityEngine.Random.Range(8, 14));
						for(treeIndex = 0; (treeIndex < treeCount); treeIndex++) {
							tree = (Transform)UnityEngine.Object.Instantiate(this.treefab, new Vector3(biomes[i, j].position.x + UnityEngine.Random.Range(0, 200), 100, biomes[i, j].position.y + UnityEngine.Random.Range(0, 200)), Quaternion.Euler(0, UnityEngine.Random.Range(0, 360), 0));
							// The random extra is added to the prefab's own scale. When it is
							// above 2, the tree also gets two saplings 4 to 9 units away, scaled
							// to 1/2.5 and 1/3 of its size.
							extraScale = UnityEngine.Random.Range(0.4f, 2.6f);
							tree.transform.localScale = (tree.transform.localScale + new Vector3(extraScale, extraScale, extraScale));
							treeScale = new Vector3(tree.transform.localScale.x, tree.transform.localScale.y, tree.transform.localScale.z);
							if(extraScale > 2) {
								babyTree = (Transform)UnityEngine.Object.Instantiate(this.baby_treefab, new Vector3(tree.transform.position.x + UnityEngine.Random.Range(4, 10), 100, tree.transform.position.z + UnityEngine.Random.Range(4, 10)), Quaternion.Euler(0, UnityEngine.Random.Range(0, 360), 0));
								babyTree.transform.localScale = (treeScale / 2.5f);
								smallerBabyTree = (Transform)UnityEngine.Object.Instantiate(this.baby_treefab, new Vector3(tree.transform.position.x + UnityEngine.Random.Range(4, 10), 100, tree.transform.position.z + UnityEngine.Random.Range(4, 10)), Quaternion.Euler(0, UnityEngine.Random.Range(0, 360), 0));
								smallerBabyTree.transform.localScale = (treeScale / 3);
							}
						}
					}
				}
			}
			// Each placed object is matched to its prefab through objectMappings and dropped in
			// from height 100.
			objectEnumerator = UnityRuntimeServices.GetEnumerator(this.objects);
			while (objectEnumerator.MoveNext()) {
				objectItem = (KeyValuePair<EObjectTypes, Vector2>)objectEnumerator.Current;
				biomeObjectMapItem = this.objectMappings.FirstOrDefault(delegate(BiomeObjectMapItem o) {
					return o.type == objectItem.Key;
				});
				UnityRuntimeServices.Update(objectEnumerator, objectItem);
				if(RuntimeServices.EqualityOperator(biomeObjectMapItem, null))
				continue;
				// Rock types become a pile of 3 to 8 rocks within 15 units of the point. They are
				// stacked 50 apart in height, randomly turned, and scaled up or down by up to 0.5.
				if(objectItem.Key == EObjectTypes.Rocks1 || objectItem.Key == EObjectTypes.Rocks2 || objectItem.Key == EObjectTypes.Rocks3 || objectItem.Key == EObjectTypes.Rocks4) {
					rockCount = System.Math.Round((double)UnityEngine.Random.Range(3, 9));
					for(rockIndex = 0; (rockIndex < rockCount); rockIndex++) {
						rock = (Transform)UnityEngine.Object.Instantiate(biomeObjectMapItem.@object, new Vector3(objectItem.Value.x + UnityEngine.Random.Range(-15, 15), 100 + (rockIndex * 50), objectItem.Value.y + UnityEngine.Random.Range(-15, 15)), Quaternion.identity);
						UnityRuntimeServices.Update(objectEnumerator, objectItem);
						rock.transform.Rotate(new Vector3(UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360)));
						rock.transform.localScale = (rock.transform.localScale + (new Vector3(1, 1, 1) * UnityEngine.Random.Range(-0.5f, 0.5f)));
					}
					continue;
				}
				((Transform)UnityEngine.Object.Instantiate(biomeObjectMapItem.@object, new Vector3(objectItem.Value.x, 100, objectItem.Value.y), Quaternion.identity)).Rotate(new Vector3(0, UnityEngine.Random.Range(0, 360), 0));
				UnityRuntimeServices.Update(objectEnumerator, objectItem);
			}
			// Spawners are instantiated like single objects, at height 100 with a random yaw.
			spawnerEnumerator = UnityRuntimeServices.GetEnumerator(this.spawners);
			while (spawnerEnumerator.MoveNext()) {
				spawnerItem = (KeyValuePair<EEnemyTypes, Vector2>)spawnerEnumerator.Current;
				biomeEnemyMapItem = this.enemyMappings.FirstOrDefault(delegate(BiomeEnemyMapItem o) {
					return o.type == spawnerItem.Key;
				});
				UnityRuntimeServices.Update(spawnerEnumerator, spawnerItem);
				if(RuntimeServices.EqualityOperator(biomeEnemyMapItem, null))
				continue;
				((Transform)UnityEngine.Object.Instantiate(biomeEnemyMapItem.@object, new Vector3(spawnerItem.Value.x, 100, spawnerItem.Value.y), Quaternion.identity)).Rotate(new Vector3(0, UnityEngine.Random.Range(0, 360), 0));
				UnityRuntimeServices.Update(spawnerEnumerator, spawnerItem);
			}
			// Setting 6 here means the snow block below also runs in this same frame. Because
			// Start zeroed the timer, the first snow effect appears right away.
			this.generated = 6;
		}
		if(this.generated == 6) {
			this.snow_make_timer -= UnityEngine.Time.deltaTime;
			if(this.snow_make_timer > 0)
			return;
			// The effect is placed beneath this object at height 24, whatever this object's own
			// height.
			UnityEngine.Object.Instantiate(this.snow_make_prefab, this.transform.position + new Vector3(0, -this.transform.position.y + 24, 0), Quaternion.Euler(90, 0, 0));
			// Finds the cell whose position is nearest this object's x and z by comparing squared
			// distances.
			nearestBiome = biomes[0, 0];
			nearestSqrDistance = Mathf.Infinity;
			for(i = 0; i < 8; i++) {
				for(j = 0; j < 8; j++) {
					toCell = biomes[i, j].position - new Vector2(this.transform.position.x, this.transform.position.z);
					if(toCell.sqrMagnitude < nearestSqrDistance) {
						nearestSqrDistance = toCell.sqrMagnitude;
						nearestBiome = biomes[i, j];
					}
				}
			}
			// Village matches no branch, so the previous cold factor is kept.
			if(nearestBiome.biomeType == EBiomeTypes.Tundra)
			backpack.cold_factor = 0.9f;
			else
			if(nearestBiome.biomeType == EBiomeTypes.Sea)
			backpack.cold_factor = 1f;
			else
			if(nearestBiome.biomeType == EBiomeTypes.Blizzard)
			backpack.cold_factor = 1.5f;
			else
			if(nearestBiome.biomeType == EBiomeTypes.Glacier)
			backpack.cold_factor = 1f;
			else
			if(nearestBiome.biomeType == EBiomeTypes.Rocky)
			backpack.cold_factor = 1f;
			else
			if(nearestBiome.biomeType == EBiomeTypes.DeepSnow)
			backpack.cold_factor = 1.2f;
			else
			if(nearestBiome.biomeType == EBiomeTypes.FrozenLakeRiver)
			backpack.cold_factor = 1f;
			// Higher cold gives more frequent snow. A factor of 0.9 gives 3.3 seconds, 1 gives 3,
			// 1.2 gives 2.4 and 1.5 gives 1.5.
			this.snow_make_timer = 3f * (2 - backpack.cold_factor);
		}
	}
	
	/// <summary>
	/// Fills biomes, clumpers, objects and spawners from seed. Every draw after seeding comes in a
	/// fixed order, including the ones inside GetRandomBiomeTemplate during the neighbor filter.
	/// Changing templates or counts therefore shifts everything drawn after it.
	/// </summary>
	public virtual void GenerateBiomeGrid() {
		int i;
		int j;
		int rowShift;
		int n;
		int rand;
		EBiomeTypes biomeType;
		Vector2 cellPosition;
		Vector2 cellSize;
		System.Collections.Generic.List<EBiomeTypes> neighbors;
		System.Collections.Generic.List<EBiomeTypes> possibleTypes;
		Vector2 validPlacementPosition;
		BiomeTemplate template;
		int objectWeightSum;
		BiomeObject biomeObject;
		int enemyWeightSum;
		BiomeEnemy biomeEnemy;
		biomeRng = new UnityEngine.Random();
		UnityEngine.Random.seed = seed;
		this.spawners = new System.Collections.Generic.List<KeyValuePair<EEnemyTypes, Vector2>>();
		this.objects = new System.Collections.Generic.List<KeyValuePair<EObjectTypes, Vector2>>();
		this.clumpers = new System.Collections.Generic.List<BiomeObjectClumper>();
		biomes = (Biome[,])(System.Array.CreateInstance(typeof(Biome), new int[]{
			this.biomeRows,
			this.biomeColumns
		}));
		// Cell width comes from biomeRows and cell height from biomeColumns. With a 1600-wide map
		// and 8 cells per row, cells are 200 wide.
		cellSize = new Vector2(mapSize.width / this.biomeRows, mapSize.height / this.biomeColumns);
		for(i = 0; (i < this.biomeColumns); i++) {
			// Odd rows are shifted right by half a cell to give a staggered layout. With 200-wide
			// cells, the shift is 100.
			rowShift = ((i % 2 != 1) ? 0 : ((int)(cellSize.x * 0.5f)));
			for(j = 0; (j < this.biomeRows); j++) {
				biomeType = default(EBiomeTypes);
				cellPosition = new Vector2(mapSize.x + cellSize.x * j + rowShift, mapSize.y + cellSize.y * i);
				neighbors = new System.Collections.Generic.List<EBiomeTypes>();
				// Only cells that are already set are read: the one above, the one above and to
				// the right, and the one to the left.
				if(i > 0) {
					neighbors.Add(biomes[j, i - 1].biomeType);
					if(j < this.biomeRows - 1)
					neighbors.Add(biomes[j + 1, i - 1].biomeType);
				}
				if(j > 0)
				neighbors.Add(biomes[j - 1, i].biomeType);
				possibleTypes = this.biomeTemplateDictionary.Select(delegate(BiomeTemplate b) {
					return b.type;
				}).Distinct().ToList<EBiomeTypes>();
				// A type is dropped if a randomly drawn template of it lists a neighbor's type as
				// conflicting. It is also dropped if that template lists its own type while the
				// cell has any neighbor. Types with no template or an empty conflict list always
				// stay.
				possibleTypes.RemoveAll(delegate(EBiomeTypes possibleType) {
					BiomeTemplate candidate = this.GetRandomBiomeTemplate(possibleType);
					if(RuntimeServices.EqualityOperator(candidate, null))
					return false;
					System.Collections.Generic.List<EBiomeTypes> conflicts = candidate.conflictingNeighbors.ToList<EBiomeTypes>();
					if(conflicts.Count < 1)
					return false;
					return conflicts.Exists(delegate(EBiomeTypes c) {
						return neighbors.Contains(c);
					}) || neighbors.Exists(delegate(EBiomeTypes c) {
						return conflicts.Contains(possibleType);
					});
				});
				// If every type is removed, the cell keeps default(EBiomeTypes).
				if(possibleTypes.Count > 0)
				biomeType = possibleTypes[UnityEngine.Random.Range(0, possibleTypes.Count)];
				biomes[j, i] = new Biome(biomeType, cellPosition);
			}
		}
		// Clumpers must exist before placement, because GetValidPlacementPosition pulls every
		// point toward them.
		this.clumpers.Clear();
		for(n = 0; (n < this.numClumpers); n++) {
			this.clumpers.Add(new BiomeObjectClumper(new Vector2(UnityEngine.Random.Range(mapSize.xMin, mapSize.xMax), UnityEngine.Random.Range(mapSize.yMin, mapSize.yMax)), 100));
		}
		for(n = 0; (n < this.numObjects); n++) {
			validPlacementPosition = this.GetValidPlacementPosition(mapSize, blacklistedAreas);
			template = null;
			// This loop ends only once the chosen cell's type has a template.
			while (RuntimeServices.EqualityOperator(template, null))
			template = this.SelectRandomClosestBiome(validPlacementPosition);
			objectWeightSum = template.objects.Select(delegate(BiomeObject o) {
				return o.weight;
			}).Sum();
			// Weighted pick with a strict test. For five objects of weight 1, a rand of 3 walks
			// past the first three and picks the fourth. A template with no objects would leave
			// First with no match.
			rand = UnityEngine.Random.Range(0, objectWeightSum);
			biomeObject = template.objects.First(delegate(BiomeObject o) {
				if(rand < o.weight)
				return true;
				rand -= o.weight;
				return false;
			});
			this.objects.Add(new KeyValuePair<EObjectTypes, Vector2>(biomeObject.objectType, validPlacementPosition));
		}
		for(n = 0; (n < this.numSpawners); n++) {
			validPlacementPosition = this.GetValidPlacementPosition(mapSize, blacklistedAreas);
			template = null;
			while (RuntimeServices.EqualityOperator(template, null))
			template = this.SelectRandomClosestBiome(validPlacementPosition);
			enemyWeightSum = template.enemies.Select(delegate(BiomeEnemy o) {
				return o.weight;
			}).Sum();
			// This is the same weighted walk as for objects. A template with no enemies, such as
			// Village, places no spawner.
			rand = UnityEngine.Random.Range(0, enemyWeightSum);
			biomeEnemy = template.enemies.FirstOrDefault(delegate(BiomeEnemy o) {
				if(rand < o.weight)
				return true;
				rand -= o.weight;
				return false;
			});
			if(biomeEnemy != null)
			this.spawners.Add(new KeyValuePair<EEnemyTypes, Vector2>(biomeEnemy.enemyType, validPlacementPosition));
		}
	}
	
	/// <summary>
	/// Returns null when no template has the given type. Otherwise it picks one by weight.
	/// </summary>
	private BiomeTemplate GetRandomBiomeTemplate(EBiomeTypes type) {
		BiomeTemplate biomeTemplate = null;
		System.Collections.Generic.IEnumerable<BiomeTemplate> templates = from b in this.biomeTemplateDictionary
		where b.type == type
		select b;
		if(templates.Count<BiomeTemplate>() > 0) {
			int weightSum = templates.Select(delegate(BiomeTemplate b) {
				return b.weight;
			}).Sum();
			// rand falls in [0, weightSum), and the test uses <=. With a single template of weight 1,
			// rand is 0 and that template is returned.
			int rand = UnityEngine.Random.Range(0, weightSum);
			biomeTemplate = templates.FirstOrDefault(delegate(BiomeTemplate b) {
				if(rand <= b.weight)
				return true;
				rand -= b.weight;
				return false;
			});
		}
		return biomeTemplate;
	}
	
	/// <summary>
	/// Draws a uniform point in the rect, then moves it by the sum of pulls from all clumpers, each
	/// measured from the drawn point. A clumper moves the point by the fraction 2^-((d/force)^4) of
	/// the gap. With force 100, a point 50 away moves about 96% of the way, one 100 away moves
	/// half, and one 200 away barely moves. The whole draw repeats while the result lies in a
	/// blacklisted rect.
	/// </summary>
	private Vector2 GetValidPlacementPosition(Rect mapSize, Rect[] blacklistedAreas) {
		Vector2 position = default(Vector2);
		do {
			position = new Vector2(UnityEngine.Random.Range(mapSize.x, mapSize.xMax), UnityEngine.Random.Range(mapSize.y, mapSize.yMax));
			Vector2 pull = default(Vector2);
			this.clumpers.ForEach(delegate(BiomeObjectClumper c) {
				float distance = Vector2.Distance(c.position, position);
				pull = pull + (c.position - position) * ((float)(1 / Math.Pow(2, Math.Pow(distance * (1 / c.force), 4))));
			});
			position += pull;
		} while(blacklistedAreas.Any(delegate(Rect a) {
			return a.Contains(position);
		}));
		return position;
	}
	
	/// <summary>
	/// Ranks every cell by distance from the point, keeps the nearest three and picks one by
	/// closeness. It returns a random template of that cell's type, which is null if the type has
	/// no template. A cell index maps to biomes[index % biomeRows, index / biomeRows]. For example,
	/// with 8 per row, index 19 is [3, 2].
	/// </summary>
	private BiomeTemplate SelectRandomClosestBiome(Vector2 position) {
		List<int> cells = Enumerable.Range(0, this.biomeRows * this.biomeColumns).ToList<int>();
		cells.Sort(delegate(int index1, int index2) {
			int cellCount = this.biomeRows * this.biomeColumns;
			if(index1 >= cellCount || index2 >= cellCount)
			throw new System.ArgumentOutOfRangeException();
			Vector2 cellPosition1 = biomeGenerator.biomes[index1 % this.biomeRows, index1 / this.biomeRows].position;
			Vector2 cellPosition2 = biomeGenerator.biomes[index2 % this.biomeRows, index2 / this.biomeRows].position;
			// Cells with the same position compare as equal without computing distances.
			if(cellPosition1 == cellPosition2)
			return 0;
			return Vector2.Distance(cellPosition1, position).CompareTo(Vector2.Distance(cellPosition2, position));
		});
		cells = cells.GetRange(0, 3);
		// The three cells are weighted by closeness, the inverse of their distance to the point.
		// For distances 10, 20 and 30 the weights are 6, 3 and 2 sixtieths, so the first cell is
		// chosen 6 times in 11.
		IEnumerable<KeyValuePair<int, float>> closeness = cells.Select((b) => new KeyValuePair<int, float>(b, 1 / Math.Abs(Vector2.Distance(biomeGenerator.biomes[b % this.biomeRows, b / this.biomeRows].position, position))));
		float closenessSum = closeness.Select(b => b.Value).Sum();
		float rand = UnityEngine.Random.Range(0, closenessSum);
		int key = closeness.First(delegate(KeyValuePair<int, float> b) {
			if(rand <= b.Value)
			return true;
			rand -= b.Value;
			return false;
		}).Key;
		return this.GetRandomBiomeTemplate(biomeGenerator.biomes[key % this.biomeRows, key / this.biomeRows].biomeType);
	}
	
	public virtual void Main() {
	}
}
