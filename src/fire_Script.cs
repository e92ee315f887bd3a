/*
 * Flickers this object's light while the player is within 10 units. A trigger hit by a bullet sets
 * turnontime to 25, which brightens the light and counts down. While turnontime is at least 5, a
 * flame is spawned every 0.1 seconds.
 */
using UnityEngine;

public class fire_Script : MonoBehaviour {
	public GameObject flame;
	float turnontime = -1;
	float timer;
	float maxtime = 0.1f;

	// Update is called once per frame
	void Update () {
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		Vector3 vectorToPlayer = player.transform.position - transform.position; 
		float distance = vectorToPlayer.sqrMagnitude;

		if (distance < 100) {
			timer += Time.deltaTime;
			if (timer >= maxtime) {
				timer = 0;
				if (turnontime >= 5) {
					Instantiate (flame, this.transform.position,
		                             Quaternion.identity);
				}
			}

			if (turnontime < 0) {
				this.light.intensity = 0.1f + Random.Range (-0.05f, 0.05f);
			} else {
				// At turnontime 25 the base is about 0.93, falling linearly to 0.1 at 0. The
				// countdown only advances while the player is in range.
				this.light.intensity = ((float)1 / 30) * turnontime + 0.1f + Random.Range (-0.05f, 0.05f);
				turnontime = turnontime - Time.deltaTime;
			}

		}
	}

	void OnTriggerEnter(Collider other) {
		if (other.gameObject.name == "bullet(Clone)") {
			turnontime = 25;
			GameObject.Destroy (other.gameObject);
		}
	}
}
