/*
 * Drives one wolf as a state machine in Update: 0 idle, 1 wander, 2 stalk the "cloak" object, 3
 * charge the threat, 4 alert, 5 head toward the nearest other wolf, 6 dead. Distances are squared
 * magnitudes compared directly with the range fields. The charge thresholds scale with the count
 * of wolves within pack_radius, so bigger packs attack from further. The threat is re-picked every
 * other frame, and cycle and angle_rotate turn the wolf toward targets at a capped rate. A spear
 * hit sets state 6; touching the player removes it and reloads a scene after ten seconds.
 */
using Boo.Lang;
using Boo.Lang.Runtime;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class wolf_ai_script : MonoBehaviour
{
	/// <summary>
	/// Each later if in Update rereads this value, so one frame can pass through several branches
	/// after an earlier one changes it.
	/// </summary>
	public int state;

	/// <summary>
	/// Counts down in states 0 and 1; on expiry it toggles between them and refills to 10 to 20
	/// seconds.
	/// </summary>
	private float idle_walk_timer = 10f;

	/// <summary>
	/// Charge multiplier kept within 0.8 to 2.2; it rises while facing the threat and lowers the
	/// turn rate as it rises.
	/// </summary>
	private float ram_speed = 1f;

	public float sight_range = 200f;

	public float attack_range = 150f;

	/// <summary>
	/// Squared distance to the threat, so with pack_size 2 and attack_range 150 a charge starts
	/// inside sqrt(300), about 17.3 units.
	/// </summary>
	public float distance_to_man = 6f;

	public int pack_radius = 150;

	public Transform skin;

	private bool drift;

	public Transform spear_parent;

	public GameObject rag_prefab;

	/// <summary>
	/// Toggled every frame, so FindClosestThreat runs every other frame and the previous threat is
	/// reused in between.
	/// </summary>
	private bool sense = true;

	private GameObject threat;

	private Transform stuck_spear;

	public virtual void Start()
	{
		threat = FindClosestThreat();
		animation.CrossFade("idle_fox");
	}

	public virtual void Update()
	{
		if (sense)
		{
			threat = FindClosestThreat();
		}
		sense = !sense;
		if (threat == null) return;
		distance_to_man = (threat.transform.position - transform.position).sqrMagnitude;
		// Beyond a squared distance of 3000 (about 54.8 units) all behaviour is skipped, the
		// state-6 block included.
		if (!(distance_to_man >= 3000f))
		{
			// With no tagged wolf inside pack_radius this is 0, and every threshold scaled by it
			// becomes zero.
			int pack_size = FindWolvesNearby();
			GameObject cloak = GameObject.FindWithTag("cloak");
			float cloak_distance;
			if (cloak != null)
			{
				cloak_distance = (cloak.transform.position - transform.position).sqrMagnitude;
			}
			else
			{
				// Infinity keeps the stalk test below from firing when no cloak exists.
				cloak_distance = float.PositiveInfinity;
			}
			if (state == 0 || state == 1)
			{
				idle_walk_timer -= Time.deltaTime;
				if (!(idle_walk_timer > 0f))
				{
					idle_walk_timer = 10f + UnityEngine.Random.Range(0f, 10f);
					if (state == 0)
					{
						state = 1;
					}
					else if (state == 1)
					{
						state = 0;
					}
				}
				// The cloak test runs last, so a nearby cloak overrides both the alert and the
				// regroup choice.
				if (!(distance_to_man > attack_range * pack_size))
				{
					state = 4;
				}
				else if (!(distanceToWolf() <= attack_range * 0.81f) && !(distanceToWolf() > attack_range))
				{
					state = 5;
				}
				if (!(cloak_distance > sight_range * 1.5f))
				{
					state = 2;
				}
				if (state == 0)
				{
					animation.CrossFade("idle_fox");
				}
				else if (state == 1)
				{
					animation.CrossFade("walk_fox");
					transform.rotation = Quaternion.Euler(0f, transform.rotation.eulerAngles.y + UnityEngine.Random.Range((0f - Time.deltaTime) * 40f, Time.deltaTime * 40f), 0f);
					transform.Translate(Vector3.forward * 0.85f * Time.deltaTime);
				}
			}
			if (state == 4)
			{
				animation.CrossFade("alert_fox");
				// Charges inside attack_range*pack_size, gives up at or beyond sight_range, and
				// otherwise stays alert.
				if (!(distance_to_man >= attack_range * pack_size))
				{
					state = 3;
				}
				else if (!(distance_to_man < sight_range))
				{
					state = 0;
				}
			}
			if (state == 2)
			{
				animation.CrossFade("stalk_fox");
				if (cloak != null)
				{
					// LookAt only reads the heading toward the target; restoring the rotation lets
					// angle_rotate limit the turn to 90 degrees per second.
					Quaternion old_rotation = transform.rotation;
					transform.LookAt(cloak.transform.position);
					float target_y = transform.rotation.eulerAngles.y;
					transform.rotation = old_rotation;
					float current_y = transform.rotation.eulerAngles.y;
					transform.rotation = Quaternion.Euler(0f, RuntimeServices.UnboxSingle(angle_rotate(current_y, target_y, 90f * Time.deltaTime)), 0f);
					if (!drift)
					{
						transform.Translate(Vector3.forward * Time.deltaTime * 5f);
					}
					else
					{
						transform.Translate(Vector3.forward * Time.deltaTime * 5f * 0.6f);
					}
					if (!(distance_to_man >= attack_range * pack_size))
					{
						state = 3;
					}
				}
			}
			if (state == 3)
			{
				// The attack animation plays only inside a squared 50 (about 7.1 units) with
				// ram_speed above 1.5.
				if (distance_to_man >= 50f || ram_speed <= 1.5f)
				{
					animation.CrossFade("run_fox");
				}
				else
				{
					animation.CrossFade("attack_fox");
				}
				Quaternion old_rotation = transform.rotation;
				transform.LookAt(threat.transform.position);
				float target_y = transform.rotation.eulerAngles.y;
				transform.rotation = old_rotation;
				float current_y = transform.rotation.eulerAngles.y;
				// The 180-degree limit covers any wrapped difference, so this is the signed angle
				// to the threat: current 350 and target 10 give 10 minus -10, which is 20.
				object heading_error = cycle(RuntimeServices.InvokeBinaryOperator("op_Subtraction", cycle(angle_rotate(current_y, target_y, 180f), -180f, 180f), cycle(current_y, -180f, 180f)), -180f, 180f);
				if (Mathf.Abs(RuntimeServices.UnboxSingle(heading_error)) < 45f)
				{
					// Changes by 0.01 per frame, so acceleration depends on frame rate.
					ram_speed += 0.01f;
				}
				else
				{
					ram_speed -= 0.01f;
				}
				if (ram_speed < 0.8f)
				{
					ram_speed = 0.8f;
				}
				else if (ram_speed > 2.2f)
				{
					ram_speed = 2.2f;
				}
				// At ram_speed 0.8 the wolf turns 126 degrees per second, and at the 2.2 cap it
				// cannot turn at all.
				transform.rotation = Quaternion.Euler(0f, RuntimeServices.UnboxSingle(angle_rotate(current_y, target_y, 90f * (2.2f - ram_speed) * Time.deltaTime)), 0f);
				if (!drift)
				{
					transform.Translate(Vector3.forward * Time.deltaTime * 5f * ram_speed);
				}
				else
				{
					transform.Translate(Vector3.forward * Time.deltaTime * 5f * ram_speed * 0.6f);
				}
				if (!(distance_to_man < sight_range))
				{
					state = 0;
				}
			}
			if (state == 5)
			{
				animation.CrossFade("stalk_fox");
				Quaternion old_rotation = transform.rotation;
				transform.LookAt(nearestWolf().transform.position);
				float target_y = transform.rotation.eulerAngles.y;
				transform.rotation = old_rotation;
				float current_y = transform.rotation.eulerAngles.y;
				transform.rotation = Quaternion.Euler(0f, RuntimeServices.UnboxSingle(angle_rotate(current_y, target_y, 90f * Time.deltaTime)), 0f);
				transform.Translate(Vector3.forward * Time.deltaTime * 2f);
				// The later tests win: at 0.8*attack_range or closer the wolf ends in state 0 even
				// if state 4 was just set.
				if (!(distance_to_man > attack_range * pack_size))
				{
					state = 4;
				}
				if (!(distanceToWolf() < sight_range))
				{
					state = 0;
				}
				if (!(distanceToWolf() > 0.8f * attack_range))
				{
					state = 0;
				}
			}
			if (state == 6)
			{
				// Runs every frame while dead and in range: retags the spear, untags the wolf so
				// searches for "wolf" skip it, makes its collider a trigger and removes its
				// rigidbody.
				stuck_spear.tag = "spear2";
				this.gameObject.tag = "none";
				this.gameObject.collider.isTrigger = true;
				UnityEngine.Object.Destroy(rigidbody);
			}
		}
	}

	/// <summary>
	/// Returns the player outright when its squared distance exceeds 2200 (about 46.9 units).
	/// Nearer than that, the closest of the player, moose and dogs wins, and a tie goes to the
	/// animal.
	/// </summary>
	public virtual GameObject FindClosestThreat()
	{
		float closest_distance = float.PositiveInfinity;
		object offset = null;
		object sqr_distance = null;
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player == null) return null;
		float player_distance = (player.transform.position - transform.position).sqrMagnitude;
		if (!(player_distance <= 2200f))
		{
			return player;
		}
		GameObject[] moose = GameObject.FindGameObjectsWithTag("moose");
		GameObject[] dogs = GameObject.FindGameObjectsWithTag("dog");
		IEnumerable<GameObject> threats = Enumerable.Concat<GameObject>(moose, dogs);
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(threats);
		GameObject closest = null;
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			if (!(current is GameObject))
			{
				current = RuntimeServices.Coerce(current, typeof(GameObject));
			}
			GameObject candidate = (GameObject)current;
			offset = candidate.transform.position - transform.position;
			UnityRuntimeServices.Update(enumerator, candidate);
			sqr_distance = UnityRuntimeServices.GetProperty(offset, "sqrMagnitude");
			if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", sqr_distance, closest_distance)))
			{
				closest = candidate;
				UnityRuntimeServices.Update(enumerator, candidate);
				closest_distance = RuntimeServices.UnboxSingle(sqr_distance);
			}
		}
		// With no moose or dog, closest_distance stays infinite and the player is returned.
		if (!(player_distance < closest_distance))
		{
			return closest;
		}
		return player;
	}

	/// <summary>
	/// Squared distance to the nearest other object tagged "wolf", or infinity when there is none,
	/// which fails the regroup test and sends state 5 back to 0.
	/// </summary>
	public virtual float distanceToWolf()
	{
		float closest_distance = float.PositiveInfinity;
		object offset = null;
		object sqr_distance = null;
		GameObject[] wolves = GameObject.FindGameObjectsWithTag("wolf");
		GameObject closest = null;
		int i = 0;
		int count = wolves.Length;
		while (i < count)
		{
			offset = wolves[i].transform.position - transform.position;
			sqr_distance = UnityRuntimeServices.GetProperty(offset, "sqrMagnitude");
			if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", sqr_distance, closest_distance)) && wolves[i] != gameObject)
			{
				closest = wolves[i];
				closest_distance = RuntimeServices.UnboxSingle(sqr_distance);
			}
			i++;
		}
		return closest_distance;
	}

	/// <summary>
	/// drift follows the last enter or exit, so leaving one of two overlapping drift volumes clears
	/// it.
	/// </summary>
	public virtual void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "drift")
		{
			drift = true;
		}
	}

	public virtual void OnTriggerExit(Collider other)
	{
		if (other.gameObject.tag == "drift")
		{
			drift = false;
		}
	}

	/// <summary>
	/// A coroutine, so the player branch can wait ten seconds before die; the state check stops a
	/// second death.
	/// </summary>
	public virtual IEnumerator OnCollisionEnter(Collision other)
	{
		if (other.gameObject.tag == "spear" && state != 6)
		{
			state = 6;
			UnityEngine.Object.Instantiate(skin, transform.position + new Vector3(0f, 5f, 0f), Quaternion.identity);
			// The spear_parent copy takes the thrown spear's position and rotation as a child of
			// the wolf before the spear is destroyed.
			stuck_spear = (Transform)UnityEngine.Object.Instantiate(spear_parent, other.gameObject.transform.position, other.gameObject.transform.rotation);
			stuck_spear.parent = transform;
			UnityEngine.Object.Destroy(other.gameObject);
			animation.CrossFade("die_fox");
		}
		if (other.gameObject.tag == "Player" && state != 6)
		{
			UnityEngine.Object.Instantiate(rag_prefab, other.gameObject.transform.position, other.gameObject.transform.rotation);
			UnityEngine.Object.Destroy(GameObject.FindGameObjectWithTag("Player"));
			yield return new WaitForSeconds(10f);
			die();
		}
	}

	/// <summary>
	/// Sets "load" to 1 and loads the scene matching a stored "room" of 0 to 3; any other value
	/// loads nothing.
	/// </summary>
	public virtual void die()
	{
		PlayerPrefs.SetInt("load", 1);
		if (PlayerPrefs.GetInt("room") == 0)
		{
			Application.LoadLevel("Town");
		}
		else if (PlayerPrefs.GetInt("room") == 1)
		{
			Application.LoadLevel("test_scene");
		}
		else if (PlayerPrefs.GetInt("room") == 2)
		{
			Application.LoadLevel("bear_fight");
		}
		else if (PlayerPrefs.GetInt("room") == 3)
		{
			Application.LoadLevel("wooly_fight");
		}
	}

	/// <summary>
	/// Same search as distanceToWolf but returns the object, or null when no other wolf exists.
	/// </summary>
	public virtual GameObject nearestWolf()
	{
		float closest_distance = float.PositiveInfinity;
		object offset = null;
		object sqr_distance = null;
		GameObject[] wolves = GameObject.FindGameObjectsWithTag("wolf");
		GameObject nearest = null;
		int i = 0;
		int count = wolves.Length;
		while (i < count)
		{
			offset = wolves[i].transform.position - transform.position;
			sqr_distance = UnityRuntimeServices.GetProperty(offset, "sqrMagnitude");
			if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", sqr_distance, closest_distance)) && wolves[i] != gameObject)
			{
				nearest = wolves[i];
				closest_distance = RuntimeServices.UnboxSingle(sqr_distance);
			}
			i++;
		}
		return nearest;
	}

	/// <summary>
	/// Counts objects tagged "wolf" with a squared distance under pack_radius, so 150 means about
	/// 12.2 units; this wolf counts if tagged, its offset being zero.
	/// </summary>
	public virtual int FindWolvesNearby()
	{
		object offset = null;
		int nearby = 0;
		GameObject[] wolves = GameObject.FindGameObjectsWithTag("wolf");
		int i = 0;
		int count = wolves.Length;
		while (i < count)
		{
			offset = wolves[i].transform.position - transform.position;
			if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", UnityRuntimeServices.GetProperty(offset, "sqrMagnitude"), pack_radius)))
			{
				nearby++;
			}
			i++;
		}
		return nearby;
	}

	/// <summary>
	/// Wraps val into the range from min up to min+period, with period = round(max-min). For
	/// example, cycle(-340, -180, 180) gives -160 mod 360 = -160, then 200, then 20.
	/// </summary>
	[DuckTyped]
	public virtual object cycle(object val, object min, object max)
	{
		float period = Mathf.Round(RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Subtraction", max, min)));
		object remainder = RuntimeServices.InvokeBinaryOperator("op_Modulus", RuntimeServices.InvokeBinaryOperator("op_Subtraction", val, min), period);
		if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", remainder, 0)))
		{
			remainder = RuntimeServices.InvokeBinaryOperator("op_Addition", remainder, period);
		}
		return RuntimeServices.InvokeBinaryOperator("op_Addition", remainder, min);
	}

	/// <summary>
	/// Steps angle toward target the shorter way by at most speed, returning target itself within
	/// range. Angle 350, target 10 and speed 5 give a difference of 20, so it returns 355,
	/// unwrapped.
	/// </summary>
	[DuckTyped]
	public virtual object angle_rotate(object angle, object target, object speed)
	{
		object diff = cycle(RuntimeServices.InvokeBinaryOperator("op_Subtraction", target, angle), -180f, 180f);
		if (!RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", diff, RuntimeServices.InvokeUnaryOperator("op_UnaryNegation", speed))))
		{
			if (!RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", diff, speed)))
			{
				return target;
			}
			return RuntimeServices.InvokeBinaryOperator("op_Addition", angle, speed);
		}
		return RuntimeServices.InvokeBinaryOperator("op_Subtraction", angle, speed);
	}

	public virtual void Main()
	{
	}
}
