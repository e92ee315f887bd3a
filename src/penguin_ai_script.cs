/*
 * Drives a penguin through a small state machine each frame: it idles or wanders, turns alert when
 * a threat comes near, runs away when the threat gets closer, and dies when hit by a spear or a
 * bear. Update refreshes the threat through FindClosestThreat every other frame and compares
 * squared distances against the sight and avoid ranges. Fleeing steers with angle_rotate, which
 * relies on cycle to wrap angles. OnCollisionEnter switches to the dead state and spawns meat, and
 * a spear kill also posts an event through sendEventID.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class penguin_ai_script : MonoBehaviour
{
	/// <summary>
	/// State codes used below: 0 idle, 1 walking, 4 alert, 3 fleeing, 5 dead.
	/// </summary>
	public int state;
	private float idle_walk_timer;
	public float sight_range;
	public float avoid_range;
	public float distance_to_threat;
	public Transform spear_parent;
	public Transform meat;
	private GameObject threat;
	private bool sense;
	private Transform stuck_spear;
	public penguin_ai_script()
	{
		idle_walk_timer = 10f;
		sight_range = 100f;
		avoid_range = 80f;
		distance_to_threat = 6f;
		sense = true;
	}

	public virtual void Start()
	{
		// Each penguin shifts both ranges by up to 10 either way, so a group does not react all at
		// once.
		sight_range += UnityEngine.Random.Range(-10.0f, 10.0f);
		avoid_range += UnityEngine.Random.Range(-10.0f, 10.0f);
		threat = FindClosestThreat();
	}

	public virtual System.Collections.IEnumerator sendEventID(object e)
	{
		// Posts the stored player id as field "p" and the given event value as "e", waits for the
		// request, and prints any error.
		int pid = UnityEngine.PlayerPrefs.GetInt("pid");
		WWWForm form = new WWWForm();
		form.AddField("p", pid);
		UnityRuntimeServices.Invoke(form, "AddField", new object[2]{"e", e}, typeof (MonoBehaviour));
		WWW w = new WWW("http://events.example/butler/add_iktsua_event.php", form);
		yield return w;
		if (w.error != null)
			print(w.error);
	}

	public virtual void Update()
	{
		if (sense)
			threat = FindClosestThreat();

		// Toggling means the threat search runs only on every second frame.
		sense = !sense;
		if (threat == null)
			return;

		// This is a squared distance, so it is compared with sight_range and avoid_range as they
		// are; a sight_range of 100 is reached at 10 units.
		distance_to_threat = (threat.transform.position - this.transform.position).sqrMagnitude;

		if (distance_to_threat < 1e3f)
		{
			//state
			if (state == 0 || state == 1)
			{
				//is idle
				idle_walk_timer -= Time.deltaTime;
				if (idle_walk_timer <= 0)
				{
					// When the timer runs out it restarts at 10 to 20 seconds and flips between
					// idle and walking.
					idle_walk_timer = 10.0f + UnityEngine.Random.Range(0.0f, 10.0f);
					if (state == 0)
						state = 1;
					else if (state == 1)
						state = 0;
				}
				if (distance_to_threat <= sight_range)
					state = 4;

				if (state == 0)
					this.animation.CrossFade("Idle");

				if (state == 1)
				{
					this.animation.CrossFade("Walk");
					this.transform.Translate(Vector3.forward * 0.7f * Time.deltaTime);
				}
			}
			if (state == 4)
			{
				//threat detected
				this.animation.CrossFade("Alert");
				if (distance_to_threat < avoid_range)
					state = 3;
				else if (distance_to_threat >= sight_range)
					state = 0;
			}
			if (state == 3)
			{
				//running away
				this.animation.CrossFade("Run");
				// Finds the yaw that faces away from the threat by looking at it and subtracting
				// 180, then restores the old rotation and turns toward that yaw at no more than 90
				// degrees per second; pitch and roll are set to zero.
				Quaternion old_rotation = this.transform.rotation;
				this.transform.LookAt(threat.transform.position);
				float away_y = this.transform.rotation.eulerAngles.y - 180;
				Quaternion away = this.transform.rotation;
				Vector3 away_euler = away.eulerAngles;
				away_euler.y = away_y;
				away.eulerAngles = away_euler;
				this.transform.rotation = away;
				float target_y = this.transform.rotation.eulerAngles.y;
				this.transform.rotation = old_rotation;
				float current_y = this.transform.rotation.eulerAngles.y;
				this.transform.rotation = Quaternion.Euler(0, RuntimeServices.UnboxSingle(angle_rotate(current_y, target_y, 90 * Time.deltaTime)), 0);
				this.transform.Translate(Vector3.forward * Time.deltaTime * 4.1f);
				if (distance_to_threat >= sight_range)
					state = 0;
			}
			// Runs only while the threat stays within the 1000 squared-distance check.
			if (state == 5)
			{
				//dead
				if (stuck_spear != null)
					stuck_spear.tag = "spear2";
				this.gameObject.tag = "none";
				this.gameObject.collider.isTrigger = true;
				UnityEngine.Object.Destroy(this.rigidbody);
			} 
		}
		else if (state != 5)
		{
			//if distance from the threat is too large, idle
			state = 0;
			this.animation.CrossFade("Idle");
		}
	}

	[Boo.Lang.DuckTyped]
	public virtual object cycle(object val, object min, object max)
	{
		// Wraps val into the range from min to max. Example: cycle(270, -180, 180) gives a span of
		// 360, (270 + 180) % 360 = 90, and 90 - 180 = -90.
		float span = Mathf.Round(RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Subtraction", max, min)));
		object remainder = RuntimeServices.InvokeBinaryOperator("op_Modulus", RuntimeServices.InvokeBinaryOperator("op_Subtraction", val, min), span);
		if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", remainder, 0)))
			remainder = RuntimeServices.InvokeBinaryOperator("op_Addition", remainder, span);
		return RuntimeServices.InvokeBinaryOperator("op_Addition", remainder, min);
	}

	[Boo.Lang.DuckTyped]
	public virtual object angle_rotate(object angle, object target, object speed)
	{
		object diff = cycle(RuntimeServices.InvokeBinaryOperator("op_Subtraction", target, angle), -180, 180);
		// Moves angle at most speed degrees toward target along the shorter way. Example: angle
		// 10, target 200, speed 1.5 gives diff -170, so the result is 8.5; if diff is within
		// ±speed it returns target.
		return !RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", diff, RuntimeServices.InvokeUnaryOperator("op_UnaryNegation", speed))) ? (!RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", diff, speed)) ? target : RuntimeServices.InvokeBinaryOperator("op_Addition", angle, speed)) : RuntimeServices.InvokeBinaryOperator("op_Subtraction", angle, speed);
	}

	public virtual void OnCollisionEnter(Collision other)
	{
		if (other.gameObject.tag == "spear" && state != 5)
		{
			StartCoroutine_Auto(sendEventID(3));
			state = 5;
			// A copy of spear_parent is left in the body at the hit spear's pose, and the flying
			// spear is destroyed.
			stuck_spear = (Transform)UnityEngine.Object.Instantiate(spear_parent, other.gameObject.transform.position, other.gameObject.transform.rotation);
			stuck_spear.parent = this.transform;
			UnityEngine.Object.Destroy(other.gameObject);
			this.animation.CrossFade("Die");
			UnityEngine.Object.Instantiate(meat, this.transform.position + new Vector3(0, 0.4f, 0), Quaternion.identity);
			// A spear kill moves lifestage from 0 to 1; other values are kept.
			if (PlayerPrefs.GetInt("lifestage") == 0)
				PlayerPrefs.SetInt("lifestage", 1);
		}
		// A bear kill sends no event and leaves no spear.
		if (other.gameObject.tag == "bear" && state != 5)
		{
			state = 5;
			this.gameObject.tag = "none";
			this.animation.CrossFade("Die");
			UnityEngine.Object.Instantiate(meat, this.transform.position + new Vector3(0, 0.4f, 0), Quaternion.identity);
		}
	}

	public virtual GameObject FindClosestThreat()
	{
		float distance = System.Single.PositiveInfinity;
		object diff = null; 
		object curDistance = null;
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player == null)
			return null;
		float player_distance = (player.transform.position - this.transform.position).sqrMagnitude;
		GameObject closest = player;
		// Animals are searched only when the player is within 2200 squared distance; otherwise the
		// player is returned however far away they are.
		if (player_distance <= 2200)
		{
			GameObject[] bears = GameObject.FindGameObjectsWithTag("bear");
			GameObject[] wolves = GameObject.FindGameObjectsWithTag("wolf");
			GameObject[] moose = GameObject.FindGameObjectsWithTag("moose");
			GameObject[] mammoths = GameObject.FindGameObjectsWithTag("mammoth");
			GameObject[] yaks = GameObject.FindGameObjectsWithTag("yak");
			GameObject[] dogs = GameObject.FindGameObjectsWithTag("dog");
			var predators = System.Linq.Enumerable.Concat<GameObject>(bears, wolves);
			predators = System.Linq.Enumerable.Concat<GameObject>(predators, moose);
			predators = System.Linq.Enumerable.Concat<GameObject>(predators, mammoths);
			predators = System.Linq.Enumerable.Concat<GameObject>(predators, yaks);
			predators = System.Linq.Enumerable.Concat<GameObject>(predators, dogs);
			foreach (GameObject predator in predators)
			{
				diff = predator.transform.position - this.transform.position;
				curDistance = UnityRuntimeServices.GetProperty(diff, "sqrMagnitude");
				if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", curDistance, distance)))
				{
					closest = predator;
					distance = RuntimeServices.UnboxSingle(curDistance);
				}
			}
			// The player is chosen only if strictly closer than every animal found.
			if (player_distance < distance)
				closest = player;
		}

		return closest;
	}

	public static void Main()
	{
	}
}
