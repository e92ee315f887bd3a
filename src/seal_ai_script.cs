/*
 * Runs a seal as a per-frame state machine. Idle (0) and walk (1) swap on a random timer, a threat
 * within sight range raises alert (4), one within avoid range makes it run away (3), and 5 means
 * dead. The threat is the player or the nearest tagged animal, re-chosen by FindClosestThreat on
 * every second frame. A hit from a spear-tagged or bear-tagged object kills the seal and drops
 * meat. A spear kill also posts an event and leaves a spear copy in the body, which Update later
 * retags so the player can collect it.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class seal_ai_script : MonoBehaviour
{
	/// <summary>
	/// Update also uses 3 for run, 4 for alert and 5 for dead.
	/// </summary>
	public int state = 0; // idle, walk
	/// <summary>
	/// Seconds until idle and walk swap; each swap reloads it with 10 to 20 seconds.
	/// </summary>
	private float idle_walk_timer = 10;
	/// <summary>
	/// Compared with a squared distance, so 100 means about 10 world units; Start shifts it by up
	/// to ±10.
	/// </summary>
	public float sight_range = 100;
	/// <summary>
	/// Also compared with a squared distance: 80 is about 8.9 units, so running starts inside the
	/// sight circle.
	/// </summary>
	public float avoid_range = 80;
	/// <summary>
	/// Rewritten every Update with the squared distance to the current threat.
	/// </summary>
	public float distance_to_threat = 6; 
	public Transform spear_parent;
	public Transform meat;
	public AudioClip alert_sound, idle_sound, die_sound;
	public bool alert_sound_played, idle_sound_played, die_sound_played;
	GameObject threat;
	/// <summary>
	/// Flips every Update, so the costly tag search in FindClosestThreat runs only on alternate
	/// frames.
	/// </summary>
	bool sense = true;
	Transform stuck_spear;
	/// <summary>
	/// Random size factor set in Start; it also scales walk and run speed, and a value above 1.2
	/// adds a second meat drop.
	/// </summary>
	float scale;
	
	void Start ()
	{
		sight_range += Random.Range(-10f, 10f);
		scale = Random.Range(0.9f, 1.3f);
		transform.localScale = (transform.localScale * scale);
		avoid_range += Random.Range (-10f, 10f);
		threat = FindClosestThreat ();
	}
	
	/// <summary>
	/// Coroutine that posts the stored pid and an event code as form fields and only prints the
	/// error when the request fails.
	/// </summary>
	IEnumerator sendEventID(int e)
	{
		threat = FindClosestThreat ();
		int pid = PlayerPrefs.GetInt ("pid");
		WWWForm form = new WWWForm ();
		
		form.AddField ("p", pid);
		form.AddField ("e", e);
		
		WWW w = new WWW ("http://gamestats.example/events/add_event.php", form);
		yield return w;
		
		if (w.error != null) {
			print(w.error);
		}		
	}
	
	void Update ()
	{
		if (sense == true) threat = FindClosestThreat ();
		sense = !sense;
		if (threat == null) return;
		// Squared distance avoids a square root; for example, a threat 8 units away gives 64,
		// which is inside a sight_range of 100.
		distance_to_threat = (threat.transform.position - transform.position).sqrMagnitude;
		
		// disable when far away
		if (distance_to_threat < 2000){
		
			
			// idle_walk timer
			if (state == 0 || state == 1) {
				idle_walk_timer -= Time.deltaTime;
				if (idle_walk_timer <= 0) {
					idle_walk_timer = 10 + Random.Range(0f, 10f);
					if (state == 0) state = 1;
					else if (state == 1) state = 0;
				}
				
				// start alert phase
				if (distance_to_threat <= sight_range) state = 4;
				
				if (state == 0) {
					if (!idle_sound_played) {
						idle_sound_played = true;
						audio.PlayOneShot(idle_sound);
					}
					animation.CrossFade("Idle");
				} else idle_sound_played = false;
				if (state == 1) {
					animation.CrossFade("Walk");
					transform.Translate(Vector3.forward * scale * 0.7f * Time.deltaTime);
				}
			}
			
			// alert phase
			if (state == 4) { 
				if (!alert_sound_played) {
					alert_sound_played = true;
					audio.PlayOneShot(alert_sound);
				}
				animation.CrossFade("Alert");
				// Alert moves on to run inside avoid_range, or falls back to idle once the threat
				// leaves sight; otherwise it stays alert.
				if (distance_to_threat < avoid_range) state = 3;
				else if (distance_to_threat >= sight_range) state = 0;
			} else alert_sound_played = false;
			
			
			// run phase
			if (state == 3) {
				animation.CrossFade("Run");
				// Works out the heading that points straight away from the threat by facing the
				// threat and subtracting 180° of yaw. It then restores the old rotation and turns
				// toward that heading by at most 90° per second, which also zeroes pitch and roll.
				var oldRotation = transform.rotation;
				transform.LookAt(threat.transform.position);
				float targetAngle = transform.rotation.eulerAngles.y - 180;
				transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, targetAngle, transform.rotation.eulerAngles.z);
				targetAngle = transform.rotation.eulerAngles.y;

				transform.rotation = oldRotation; 
				float currentAngle = transform.rotation.eulerAngles.y;
				transform.rotation = Quaternion.Euler(0, System.Convert.ToSingle(angle_rotate(currentAngle, targetAngle, 90 * Time.deltaTime)), 0);
			
				// Run speed is 4.1 × scale units per second, against 0.7 × scale for walking.
				transform.Translate(Vector3.forward * scale * Time.deltaTime * 4.1f);
				// Leaving sight range goes straight back to idle without passing through alert.
				if (distance_to_threat >= sight_range) state = 0;
			}
			
			// Repeats every frame while dead. Retagging the stuck spear to spear2 lets the
			// player's trigger collect it, and the tag change, trigger collider and removed
			// rigidbody take the body out of further hits and physics.
			if (state == 5) {
				if (stuck_spear != null)
					stuck_spear.tag = "spear2";
				gameObject.tag = "none";
				gameObject.collider.isTrigger = true;
				Destroy(rigidbody);
			}
		} else if (state != 5) {
			state = 0;	
			animation.CrossFade("Idle");
		}
	}
	
	/// <summary>
	/// Wraps val into the range from min up to max by taking a modulo over the rounded span and
	/// lifting negative remainders. For example, cycle(270, -180, 180) gives 450 % 360 = 90, and 90
	/// + (-180) = -90.
	/// </summary>
	public object cycle (object val, object min, object max) {
		float span = Mathf.Round(System.Convert.ToSingle(max) - System.Convert.ToSingle(min));
		float result = (System.Convert.ToSingle(val) - System.Convert.ToSingle(min)) % span;
		if (result < 0) result = result + span;
		return result + System.Convert.ToSingle(min);
	}
	/// <summary>
	/// Moves angle toward target by at most speed, going the shorter way round. For example, angle
	/// 10, target 350 and speed 5 give diff = cycle(340) = -20, so the result is 5. When diff is
	/// within speed it returns target itself.
	/// </summary>
	public object angle_rotate (object angle, object target, object speed) {
		float diff = System.Convert.ToSingle(cycle(System.Convert.ToSingle(target) - System.Convert.ToSingle(angle), -180, 180));
		if (diff < -System.Convert.ToSingle(speed)) {
			return System.Convert.ToSingle(angle) - System.Convert.ToSingle(speed);
		} else if (diff > System.Convert.ToSingle(speed)) {
			return System.Convert.ToSingle(angle) + System.Convert.ToSingle(speed);
		} else {
			return target;
		}
	}
	
	void OnCollisionEnter(Collision other)
	{
		// if impact then die 
		if (other.gameObject.tag == "spear" && state != 5) {
			// Only the spear path posts an event; the bear path below does not.
			StartCoroutine(sendEventID(3));
			state = 5;
			// The copy is parented to the seal so it moves with the body, and the thrown spear
			// itself is destroyed.
			stuck_spear = (Transform) Instantiate(spear_parent, other.gameObject.transform.position, other.gameObject.transform.rotation);
			stuck_spear.parent = transform;
			Destroy(other.gameObject); 
			animation.CrossFade("Die");
			// Seals scaled above 1.2 drop two pieces of meat, all others drop one.
			if (scale > 1.2f) Instantiate(meat, transform.position + new Vector3(0, 0.4f, 0), Quaternion.identity);

			Instantiate(meat, transform.position + new Vector3(0, 0.4f, 0), Quaternion.identity);
			
			// The first spear kill raises lifestage from 0 to 1; any other stored value is left
			// alone.
			if (PlayerPrefs.GetInt("lifestage") == 0) PlayerPrefs.SetInt("lifestage", 1);
			
			if (!die_sound_played) {
				audio.PlayOneShot(die_sound);
				die_sound_played = true;
			}
		}
		if (other.gameObject.tag == "bear" && state != 5)
		{
			state = 5;
			gameObject.tag = "none";
			animation.CrossFade("Die");
			Instantiate(meat, transform.position + new Vector3(0, 0.4f, 0), Quaternion.identity);
			if (!die_sound_played) {
				audio.PlayOneShot(die_sound);
				die_sound_played = true;
			}
		}
	}
	
	/// <summary>
	/// Returns the player straight away when it is farther than about 46.9 units (squared 2200).
	/// Otherwise it returns the nearest object tagged bear, wolf, moose, mammoth, yak or dog if
	/// that object is no farther than the player, and the player if not. It returns null only when
	/// no Player-tagged object exists, and Update then returns early.
	/// </summary>
	public GameObject FindClosestThreat(){
		float shortestDistance = Mathf.Infinity;
		float sqrDistance;
		Vector3 offset;	
		GameObject closest = null;
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player == null) return null;
		if ((player.transform.position - transform.position).sqrMagnitude > 2200){
			return player;
		} else {
			GameObject[] bears = GameObject.FindGameObjectsWithTag("bear");
			GameObject[] wolves = GameObject.FindGameObjectsWithTag("wolf");
			GameObject[] moose = GameObject.FindGameObjectsWithTag("moose");
			GameObject[] mammoths = GameObject.FindGameObjectsWithTag("mammoth");
			GameObject[] yaks = GameObject.FindGameObjectsWithTag("yak");
			GameObject[] dogs = GameObject.FindGameObjectsWithTag("dog");
			var predators = System.Linq.Enumerable.Concat(bears, wolves);
			predators = System.Linq.Enumerable.Concat(predators, moose);
			predators = System.Linq.Enumerable.Concat(predators, mammoths);
			predators = System.Linq.Enumerable.Concat(predators, yaks);
			predators = System.Linq.Enumerable.Concat(predators, dogs);
		
			if (!(System.Linq.Enumerable.Count(predators) == 0)) {
				
				foreach (GameObject predator  in predators){
					offset = predator.transform.position - transform.position;
					sqrDistance = offset.sqrMagnitude;
					if (sqrDistance < shortestDistance){
						closest = predator;
						shortestDistance = sqrDistance;
					}
				}
			}
			return shortestDistance <= (player.transform.position - transform.position).sqrMagnitude ? closest : player;
		}
	}
}
