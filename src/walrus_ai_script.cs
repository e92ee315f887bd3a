/*
 * Drives one walrus through an integer state machine. Each frame, Update takes the nearest threat
 * from FindClosestThreat, measures the squared distance to it and chooses idling, wandering,
 * alert, retreat or charge. Steering reads the target yaw with LookAt, then turns a capped step
 * with angle_rotate, which wraps angles through cycle. A spear hit in OnCollisionEnter starts a
 * dying charge, reports an event through the sendEventID coroutine and pins a spear copy to the
 * walrus. When the countdown ends, Update spawns meat and skin and leaves the body in the dead
 * state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;
using Random = UnityEngine.Random;
[Serializable]
public class walrus_ai_script : MonoBehaviour
{
	/// <summary>
	/// Codes used by Update: 0 idle, 1 wander, 5 alert, 4 retreat, 2 charge, 3 speared and dying, 6
	/// dead.
	/// </summary>
	private int state;
	private float idle_walk_timer = 10f;
	private bool drift;
	private float death_charge_time = 3f;
	/// <summary>
	/// These ranges are compared with the squared distance to the threat, each raised by
	/// random_range; sight_range 200 on its own means within about 14.1 units.
	/// </summary>
	public float sight_range = 200f;
	public float avoid_range = 140f;
	public float charge_range = 80f;
	public float distance_to_guy = 6f;
	/// <summary>
	/// Multiplies charge speed; Update resets it to 0.5 while idling or wandering and clamps it
	/// during both charges.
	/// </summary>
	private float ram_speed = 1f;
	private object threat;
	private bool die_sound_played;
	private Transform stuck_spear;
	public Transform meat;
	public Transform skin;
	public Transform spear;
	public Transform spear_parent;
	public GameObject rag_prefab;
	public AudioClip alert_sound;
	public AudioClip idle_sound;
	public AudioClip die_sound;
	public AudioClip run_sound;
	public bool alert_sound_played;
	public bool idle_sound_played;
	public bool alerted;
	private int random_range;
	private float scale;
	public virtual void Start()
	{
		die_sound_played = false;
		// Each walrus waits a random 10 to 20 seconds before switching between idle and walking.
		idle_walk_timer = 10f + Random.Range(0f, 10f);
		animation.CrossFade("idle");
		alerted = false;
		scale = Random.Range(0.9f, 1.3f);
		// scale spans 0.9 to 1.3, so scale * 1.25 spans 1.125 to 1.625, and the truncated
		// random_range is 0 or 1: a per-walrus offset added to every range check.
		random_range = (int) Random.Range(0, scale * 1.25f);
		transform.localScale = transform.localScale * scale;
	}

	public virtual IEnumerator sendEventID(object e)
	{
		int pid = PlayerPrefs.GetInt("pid");
		WWWForm form = new WWWForm();
		form.AddField("p", pid);
		// AddField is called through the runtime so the overload is picked from e's actual type;
		// OnCollisionEnter passes the int 10.
		RuntimeServices.Invoke(form, "AddField", new object[]{"e", e});
		WWW w = new WWW("http://events.example/butler/add_iktsua_event.php", form);
		yield return w;
		if (w.error != null)
		{
			print(w.error);
		}

		yield break;
	}

	public virtual void Update()
	{
		// With no player there is no threat, so nothing below runs that frame, the dying countdown
		// included.
		threat = FindClosestThreat();
		if (threat == null) return;
		object distance_vector = RuntimeServices.InvokeBinaryOperator("op_Subtraction", UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(threat, "transform"), "position"), transform.position);
		object sqr_dist = UnityRuntimeServices.GetProperty(distance_vector, "sqrMagnitude");
		// Below 2000 squared (about 44.7 units) the state machine runs; a player beyond 2200
		// squared is returned as the threat and so always takes the far branch.
		if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", sqr_dist, 2000)))
		{
			if (state == 0 || state == 1)
			{
				ram_speed = 0.5f;
				idle_walk_timer -= Time.deltaTime;
				if (!(idle_walk_timer > 0))
				{
					idle_walk_timer = 10f + Random.Range(0f, 10f);
					if (state == 0)
					{
						state = 1;
					}
					else
					{
						state = 0;
					}
				}

				// Seeing the threat overrides the timer's choice and switches to alert in the same
				// frame.
				if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThanOrEqual", sqr_dist, sight_range + random_range)))
				{
					state = 5;
				}

				if (state == 0)
				{
					animation.CrossFade("idle");
					if (!idle_sound_played)
					{
						idle_sound_played = true;
						audio.Stop();
						audio.PlayOneShot(idle_sound);
					}
				}
				else if (state == 1)
				{
					animation.CrossFade("walk");
					transform.Translate(Vector3.forward * scale * 1.8f * Time.deltaTime);
				}
			}
			else
			{
				idle_sound_played = false;
			}

			if (state == 5)
			{
				if (!alert_sound_played)
				{
					alert_sound_played = true;
					audio.Stop();
					audio.PlayOneShot(alert_sound);
				}

				animation.CrossFade("alert");
				// Branch order matters. Between charge and avoid range the walrus retreats from
				// anything, and inside charge range it charges only a Player-tagged threat.
				// Example with random_range 0: a wolf at squared distance 50 fails the first three
				// tests and retreats through the fourth.
				if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", sqr_dist, random_range + avoid_range)) && RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", sqr_dist, charge_range + random_range)))
				{
					state = 4;
				}
				else if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThanOrEqual", sqr_dist, charge_range + random_range)) && RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(threat, "tag"), "Player"))
				{
					state = 2;
				}
				else if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThanOrEqual", sqr_dist, random_range + sight_range)))
				{
					state = 0;
				}
				else if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", sqr_dist, random_range + avoid_range)))
				{
					state = 4;
				}
			}
			else
			{
				alert_sound_played = false;
			}

			if (state == 2)
			{
				if (!audio.isPlaying)
				{
					audio.clip = run_sound;
					audio.Play();
				}

				if (!RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(threat, "tag"), "Player"))
				{
					state = 5;
				}
				else
				{
					animation.CrossFade("run");
					if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThanOrEqual", sqr_dist, sight_range + random_range)))
					{
						state = 1;
					}

					// LookAt only reads the yaw toward the threat; restoring the rotation makes
					// the walrus turn gradually instead of snapping.
					Quaternion oldRot;
					oldRot = transform.rotation;
					UnityRuntimeServices.Invoke(transform, "LookAt", new object[]{UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(threat, "transform"), "position")}, typeof(MonoBehaviour));
					float newY;
					newY = transform.rotation.eulerAngles.y;
					transform.rotation = oldRot;
					float oldY;
					oldY = transform.rotation.eulerAngles.y;
					// angle_rotate with step 180 returns newY, so this compares the wrapped gap
					// between facing and target yaw with 45 degrees. Example: oldY 350 and newY 20
					// wrap to -10 and 20, a 30 degree gap, so the speed rises.
					if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", UnityRuntimeServices.Invoke(typeof(Mathf), "Abs", new object[]{cycle(RuntimeServices.InvokeBinaryOperator("op_Subtraction", cycle(angle_rotate(oldY, newY, 180), -180, 180), cycle(oldY, -180, 180)), -180, 180)}, typeof(MonoBehaviour)), 45)))
					{
						// The change is 0.01 per frame, not per second, so climbing from 0.8 to
						// 2.2 takes 140 frames.
						ram_speed += 0.01f;
					}
					else
					{
						ram_speed -= 0.01f;
					}

					if (!(ram_speed >= 0.8f))
					{
						ram_speed = 0.8f;
					}
					else if (!(ram_speed <= 2.2f))
					{
						ram_speed = 2.2f;
					}

					// Turn rate falls as speed rises: at 0.8 it is 70 degrees per second, at 2.2
					// it is 0.
					transform.rotation = Quaternion.Euler(0, RuntimeServices.UnboxSingle(angle_rotate(oldY, newY, 50 * (2.2f - ram_speed) * Time.deltaTime)), 0);
					// At scale 1 and full ram_speed 2.2, this moves 12.1 units per second.
					transform.Translate(Vector3.forward * scale * Time.deltaTime * 5.5f * ram_speed);
				}
			}

			if (state == 4)
			{
				animation.CrossFade("walk");
				Quaternion oldRot;
				oldRot = transform.rotation;
				UnityRuntimeServices.Invoke(transform, "LookAt", new object[]{UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(threat, "transform"), "position")}, typeof(MonoBehaviour));
				float awayY;
				// Subtracting 180 gives the yaw pointing away from the threat; writing it through
				// eulerAngles and reading it back brings it into 0 to 360.
				awayY = transform.rotation.eulerAngles.y - 180;
				Quaternion awayRot;
				awayRot = transform.rotation;
				Vector3 awayEuler;
				awayEuler = awayRot.eulerAngles;
				awayEuler.y = awayY;
				awayRot.eulerAngles = awayEuler;
				transform.rotation = awayRot;
				float newY;
				newY = transform.rotation.eulerAngles.y;
				transform.rotation = oldRot;
				float oldY;
				oldY = transform.rotation.eulerAngles.y;
				transform.rotation = Quaternion.Euler(0, RuntimeServices.UnboxSingle(angle_rotate(oldY, newY, 90 * Time.deltaTime)), 0);
				transform.Translate(Vector3.forward * scale * Time.deltaTime * 4.8f);
				// Out of sight range the walrus goes back to wandering; a Player-tagged threat
				// inside charge range makes it charge instead.
				if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThanOrEqual", sqr_dist, sight_range + random_range)))
				{
					state = 1;
				}
				else if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThanOrEqual", sqr_dist, random_range + charge_range)) && RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(threat, "tag"), "Player"))
				{
					state = 2;
				}
			}
		}
		else if (state != 6)
		{
			if (state != 3)
			{
				state = 0;
				animation.CrossFade("idle");
			}
		}

		if (state == 3)
		{
			Quaternion oldRot;
			oldRot = transform.rotation;
			UnityRuntimeServices.Invoke(transform, "LookAt", new object[]{UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(threat, "transform"), "position")}, typeof(MonoBehaviour));
			float newY;
			newY = transform.rotation.eulerAngles.y;
			transform.rotation = oldRot;
			float oldY;
			oldY = transform.rotation.eulerAngles.y;
			// Same steering as the charge, but with a 65 degree margin.
			if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", UnityRuntimeServices.Invoke(typeof(Mathf), "Abs", new object[]{cycle(RuntimeServices.InvokeBinaryOperator("op_Subtraction", cycle(angle_rotate(oldY, newY, 180), -180, 180), cycle(oldY, -180, 180)), -180, 180)}, typeof(MonoBehaviour)), 65)))
			{
				ram_speed += 0.01f;
			}
			else
			{
				ram_speed -= 0.01f;
			}

			if (!(ram_speed >= 0.8f))
			{
				ram_speed = 0.8f;
			}
			else if (!(ram_speed <= 2.5f))
			{
				ram_speed = 2.5f;
			}

			// Turn rate is 105 * (2.5 - ram_speed): 178.5 degrees per second at 0.8, none at 2.5.
			transform.rotation = Quaternion.Euler(0, RuntimeServices.UnboxSingle(angle_rotate(oldY, newY, 105 * (2.5f - ram_speed) * Time.deltaTime)), 0);
			transform.Translate(Vector3.forward * scale * Time.deltaTime * 5.5f * ram_speed);
			death_charge_time -= Time.deltaTime;
			if (!audio.isPlaying && !die_sound_played)
			{
				audio.clip = run_sound;
				audio.Play();
			}

			// From the initial 3 seconds, the run animation lasts 2 seconds, then the die
			// animation plays along with a single death sound.
			if (!(death_charge_time > 1))
			{
				animation.CrossFade("die");
				if (!die_sound_played)
				{
					audio.Stop();
					audio.PlayOneShot(die_sound);
					die_sound_played = true;
				}
			}
			else
			{
				animation.CrossFade("run");
			}

			// Switching to 6 here ensures meat and skin spawn once, 5 units above the body.
			if (!(death_charge_time > 0.1f))
			{
				state = 6;
				Instantiate(meat, transform.position + new Vector3(0, 5, 0), Quaternion.identity);
				Instantiate(skin, transform.position + new Vector3(0, 5, 0), Quaternion.identity);
			}
		}
		else if (state == 6)
		{
			// Runs every frame while dead. stuck_spear is set, because state 6 is only reached
			// from state 3, which OnCollisionEnter enters after creating the spear copy.
			stuck_spear.tag = "spear2";
			gameObject.tag = "none";
			gameObject.collider.isTrigger = true;
			Destroy(rigidbody);
		}
	}

	[Boo.Lang.DuckTyped]
	public virtual object cycle(object val, object min, object max)
	{
		// Wraps val into [min, min + delta). C# % keeps the sign of its left operand, so a
		// negative remainder is shifted up by delta. Example: cycle(-200, -180, 180) gives -20,
		// then 340, then 160.
		float delta = Mathf.Round(RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Subtraction", max, min)));
		object remainder = RuntimeServices.InvokeBinaryOperator("op_Modulus", RuntimeServices.InvokeBinaryOperator("op_Subtraction", val, min), delta);
		if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", remainder, 0)))
		{
			remainder = RuntimeServices.InvokeBinaryOperator("op_Addition", remainder, delta);
		}

		return RuntimeServices.InvokeBinaryOperator("op_Addition", remainder, min);
	}

	[Boo.Lang.DuckTyped]
	public virtual object angle_rotate(object angle, object target, object speed)
	{
		// Steps angle toward target by at most speed, the shorter way round, and returns target
		// once within reach. Example: angle 170, target -170 wrap to a gap of 20, so speed 5 gives
		// 175, unwrapped.
		object dif = cycle(RuntimeServices.InvokeBinaryOperator("op_Subtraction", target, angle), -180, 180);
		if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", dif, RuntimeServices.InvokeUnaryOperator("op_UnaryNegation", speed))))
		{
			return RuntimeServices.InvokeBinaryOperator("op_Subtraction", angle, speed);
		}
		else if (!RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", dif, speed)))
		{
			return target;
		}
		else
		{
			return RuntimeServices.InvokeBinaryOperator("op_Addition", angle, speed);
		}
	}

	public virtual void OnCollisionEnter(Collision other)
	{
		// The thrown spear is replaced by a spear_parent copy at the same pose, parented to the
		// walrus so it moves with it.
		if (other.gameObject.tag == "spear")
		{
			if (state != 6)
			{
				state = 3;
				StartCoroutine_Auto(sendEventID(10));
				stuck_spear = (Transform) (Instantiate(spear_parent, other.gameObject.transform.position, other.gameObject.transform.rotation));
				stuck_spear.parent = transform;
				Destroy(other.gameObject);
			}
		}

		if (other.gameObject.tag == "Player")
		{
			// Destroys whatever FindGameObjectWithTag returns for Player, not other directly.
			if (state != 6)
			{
				Instantiate(rag_prefab, other.gameObject.transform.position, other.gameObject.transform.rotation);
				Destroy(GameObject.FindGameObjectWithTag("Player"));
			}
		}
	}

	public virtual void die()
	{
		// Picks a scene by the stored room number 0 to 3; any other value loads nothing.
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

	public virtual void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "drift")
		{
			// The first exit from any drift volume clears the flag, even if another volume still
			// overlaps.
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

	public virtual GameObject FindClosestThreat()
	{
		float distance = float.PositiveInfinity;
		object offset = null;
		object currentDist = null;
		GameObject closest = null;
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player == null) return null;
		Vector3 diff = player.transform.position - transform.position;
		distance_to_guy = diff.sqrMagnitude;
		// Beyond 2200 squared, the player is returned without scanning the animals.
		if (!(distance_to_guy <= 2200))
		{
			return player;
		}

		GameObject[] wolves = GameObject.FindGameObjectsWithTag("wolf");
		GameObject[] mooses = GameObject.FindGameObjectsWithTag("moose");
		GameObject[] dogs = GameObject.FindGameObjectsWithTag("dog");
		IEnumerable<GameObject> items = wolves.Concat(mooses);
		items = items.Concat(dogs);
		foreach (GameObject item in items)
		{
			offset = item.transform.position - transform.position;
			currentDist = UnityRuntimeServices.GetProperty(offset, "sqrMagnitude");
			if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", currentDist, distance)))
			{
				closest = item;
				distance = RuntimeServices.UnboxSingle(currentDist);
			}
		}

		// The player wins only when strictly closer; with no animals, distance stays infinite and
		// the player is returned.
		if (distance_to_guy >= distance)
		{
			return closest;
		}
		else
		{
			return player;
		}
	}
}
