using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Fox states: 0 idle, 1 walk, 2 stalk hunter, 3 flee, 4 alert, 5 dead. Distances here are squared.
/// </summary>
public class fox_ai_script : MonoBehaviour {
	public int state;
	private float idle_walk_timer = 10f;
	public Transform spear_parent;
	public float sight_range = 220f;
	public float avoid_range = 200f;
	public float distance_to_threat = 6f;
	public Transform skin;
	private bool sense = true;
	private GameObject threat;//closest enemy

	private Transform stuck_spear;
	
	void Start () {
		this.threat = FindClosestThreat ();
		animation.CrossFade ("idle_fox");
	}
	
	void Update () {

		//The script only tracks threats every other frame
		if (sense == true)
			this.threat = FindClosestThreat();
		
		// Because sense flips every frame, the threat is refreshed on alternate frames and the
		// previous one is reused in between.
		sense = !sense; //Negating sense to swap sense to true or false
		if (this.threat == null) return;

		Vector3 vectorToThreat = this.threat.transform.position - this.transform.position; 
		// This overwrites the public field with a squared distance, so values set in the inspector
		// are lost on the first frame.
		this.distance_to_threat = vectorToThreat.sqrMagnitude;
		
		// Beyond a squared distance of 1500 (about 38.7 units) the fox just idles.
		if (distance_to_threat < 1500) {
			//Find the trapper hunter
			GameObject hunter = GameObject.FindWithTag("cloak");
			float hunter_dist;
			if (hunter != null)
			{
				Vector3 vectorToHunter = hunter.transform.position - this.transform.position;
				hunter_dist = vectorToHunter.sqrMagnitude;
			} else { hunter_dist = Mathf.Infinity; }

			//State = 0 or 1, not alert to threats and no trapper hunter close
			//  It idles or walks around until a threat or the hunter is close enough
			if (state == 0 || state == 1) {
				idle_walk_timer = idle_walk_timer - Time.deltaTime;
				if (idle_walk_timer <= 0) {
					// Each idle or walk spell lasts 10 to 20 seconds.
					idle_walk_timer = (10 + Random.Range (0f, 10f));
					if (state == 0)
						state = 1;
					else if (state == 1)
						state = 0;
				}

				if (distance_to_threat <= sight_range)
					this.state = 4;
				// This check comes after the threat check, so a nearby hunter wins over a threat
				// when both are in range.
				if (hunter_dist <= sight_range*1.5f)
					this.state = 2;

				if (state == 0)
					animation.CrossFade ("idle_fox");
				else if (state == 1)
					animation.CrossFade ("walk_fox");
			}
			//State = 4, the local threat is close, alert
			if (state == 4) {
				animation.CrossFade("alert_fox");
				if (distance_to_threat < avoid_range)
					state = 3;
				else 
					if (distance_to_threat >= sight_range)
						this.state = 0;
			}

			//State = 2, threatened by the hunter
			if (state == 2) {
				animation.CrossFade ("stalk_fox");
			
				if (hunter != null) {
					// LookAt is used only to read the heading toward the hunter; the rotation is
					// then restored and turned at most 90 degrees a second.
					Quaternion tempRotation = transform.rotation;
					this.transform.LookAt(hunter.transform.position);
					float target_y = this.transform.rotation.eulerAngles.y;
					this.transform.rotation = tempRotation;
					float current_y = this.transform.rotation.eulerAngles.y;
					this.transform.rotation = Quaternion.Euler (0, angle_rotate (current_y, target_y, 90 * Time.deltaTime), 0);
					this.transform.Translate (Vector3.forward * Time.deltaTime * 2);
					if (distance_to_threat < avoid_range)
						state = 3;
				
				}
			}

			//State = 3, Running away
			if (state == 3) {
				animation.CrossFade ("run_fox");

				Quaternion tempRotation = transform.rotation;
				transform.LookAt (threat.transform.position);
				// The flee heading is the opposite of the heading toward the threat; writing it
				// back through eulerAngles normalises it into 0 to 360 before angle_rotate.
				float target_y = transform.rotation.eulerAngles.y - 180;

				Quaternion tempRotation1 = transform.rotation;
				Vector3 newEulerAngles = tempRotation1.eulerAngles;
								
				newEulerAngles.y = target_y;
				tempRotation1.eulerAngles = newEulerAngles;
				transform.rotation = tempRotation1;
				target_y = transform.rotation.eulerAngles.y;

				//Revert
				transform.rotation = tempRotation;
				float current_y = transform.rotation.eulerAngles.y;

				transform.rotation = Quaternion.Euler (0, angle_rotate (current_y, target_y, 90 * Time.deltaTime), 0);
				this.transform.Translate (Vector3.forward * Time.deltaTime * 9.5f);
				if (distance_to_threat >= sight_range)
					state = 0;
			}

			//State = 5, dead.
			if (state == 5) {
				stuck_spear.tag = "spear2";
				this.gameObject.tag = "none";
				this.gameObject.collider.isTrigger = true;
				Destroy(this.rigidbody);
			}
		} else if (state != 5) {
			state = 0;
			animation.CrossFade ("idle_fox");
		}
	}


	void OnCollisionEnter(Collision other) {
		// The state check makes only the first lethal hit count.
		if (other.gameObject.tag == "spear" && this.state != 5) {
			state = 5;
			Instantiate (skin, this.transform.position + new Vector3(0,5,0), Quaternion.identity);
			stuck_spear = (Transform) Instantiate (spear_parent,
			                                       other.gameObject.transform.position,
			                                       other.gameObject.transform.rotation);
			stuck_spear.parent = this.transform;
			Destroy (other.gameObject);
			animation.CrossFade ("die_fox");
		}
	}
	
	
	//Function returns the closest threat's game object
	public GameObject FindClosestThreat () {
		//Variables to be used to compare the threats with the player. We need the closest
		float closest_distance = Mathf.Infinity; 
		Vector3 offset; //Offset from the fox to a threat
		GameObject closest = null;

		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player == null) return null;
		Vector3 vectorToPlayer = player.transform.position - transform.position; 
		float distance = vectorToPlayer.sqrMagnitude;

		// Beyond a squared distance of 2200 (about 47 units) the player is returned without
		// searching for animals.
		if (distance > 2200) { //if the player is far away, the player is returned without searching
			closest = player;
		} else {
			//the threats
			GameObject[] bears = GameObject.FindGameObjectsWithTag("bear");
			GameObject[] wolfs = GameObject.FindGameObjectsWithTag("wolf");
			GameObject[] moose = GameObject.FindGameObjectsWithTag("moose");
			GameObject[] mammoths = GameObject.FindGameObjectsWithTag("mammoth");
			GameObject[] yaks = GameObject.FindGameObjectsWithTag("yak");
			GameObject[] walruses = GameObject.FindGameObjectsWithTag("walrus");
			GameObject[] dogs = GameObject.FindGameObjectsWithTag("dog");

			//Merging:
			IEnumerable<GameObject> threats = bears.Concat(wolfs);
			threats = threats.Concat(moose);
			threats = threats.Concat(mammoths);
			threats = threats.Concat(yaks);
			threats = threats.Concat(walruses);
			threats = threats.Concat(dogs);

			foreach (GameObject threat in threats) {
				offset = threat.transform.position - transform.position; 
				if (offset.sqrMagnitude < closest_distance) {
					closest = threat;
					closest_distance = offset.sqrMagnitude;
				}
			}
			//set closest to the player or the local closest threat
			closest = (distance >= closest_distance) ? closest : player;
		}
		return closest;				
	}

	/* This function tells an angle how to get to the target angle.
	*  Example angle = 0;
	*  angle_rotate(angle, 45, 10) will result in 10
	*  angle_rotate(angle, 315, 10) would result in -10
	*  If the target is within speed, the target itself is returned.
	*/
	public float angle_rotate (float angle, float target, float speed) {
		float angle_difference = cycle (target - angle, -180, 180);
		
		if (angle_difference < -speed)
			return (angle - speed);
		else if (angle_difference > speed) 
			return (angle + speed);
		else
			return (target);
	}

	public float cycle (float val, float min, float max) {
		// Wraps val into [min, min+range); the negative case corrects C# % keeping the sign of its
		// dividend.
		float range = Mathf.Round(max - min);
		float _val = ((val - min) % range);
		
		if (_val < 0) 
			_val += range;
		
		return _val + min; 
	}
}
