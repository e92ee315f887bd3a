/*
 * Spawns copies of enemy_prefab at random points around itself, one each time a random timer runs
 * out. It only spawns while the player is within about 316 units but farther than about 59, and
 * stops after max_spawned copies. It then waits until screen_fade_script.year reaches
 * years_to_go_dormant years later before starting a new batch.
 */
using UnityEngine;

[System.Serializable]
public class spawner : MonoBehaviour
{
	public float average_spawn_time = 60; 
	public float random_spawn_time = 15;
	public float range = 10;
	public GameObject enemy_prefab;
	public int max_spawned = 6;
	public float yoffset;
	public int years_to_go_dormant = 2; 
	private int spawned;
	private float timer;
	private int year_to_produce;
	
	void Start() {
		// With the default values, the first spawn comes after 45 to 75 seconds.
		timer = average_spawn_time + Random.Range (-random_spawn_time, random_spawn_time);
	}
	
	void Update ()
	{
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		float distanceToPlayer = (player.transform.position - transform.position).sqrMagnitude;
	
		// disable when far away
		if (distanceToPlayer < 100000 ){
			timer -= Time.deltaTime;
			
			// restart cycle if period of dormancy is over
			if (screen_fade_script.year >= year_to_produce && spawned == max_spawned) {
				spawned = 0;
				timer = average_spawn_time + Random.Range (-random_spawn_time, random_spawn_time);
			}
			
			if (timer <= 0 && spawned < max_spawned && distanceToPlayer > 3500) {
				spawned++;
				if (spawned == max_spawned) year_to_produce = screen_fade_script.year + years_to_go_dormant;
				// 6.28 is about 2π, giving a full circle. Because the radius is drawn uniformly,
				// spawn points crowd toward the centre.
				float angle = Random.Range(0, 6.28f);
				var radius = Random.Range(0, range);
				Instantiate(enemy_prefab, transform.position + new Vector3(radius * Mathf.Cos(angle), yoffset, radius * Mathf.Sin(angle)), Quaternion.identity);
				timer = average_spawn_time + Random.Range (-random_spawn_time, random_spawn_time);
			}
		}
	}
}
