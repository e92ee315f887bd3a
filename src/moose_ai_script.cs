/*
 * Drives a moose that reacts to the object tagged "Player" through an integer state machine run
 * each frame in Update: 0 idle and 1 walk swap on a timer, 5 is alert, 4 walks away, 2 charges, 3
 * is the charge after a spear hit and 6 is dead. Distances are compared as squared values, and
 * headings are steered with cycle and angle_rotate, which wrap and step yaw angles.
 * OnCollisionEnter moves the moose into state 3 on a spear hit, or kills the player and later
 * calls die to load a scene. Trigger zones tagged "drift" set a flag that scales forward movement
 * by 0.65.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class moose_ai_script : MonoBehaviour
{
	/// <summary>
	/// State codes: 0 idle, 1 walk, 2 charge, 3 spear-hit charge, 4 walk away, 5 alert, 6 dead;
	/// starts at 0.
	/// </summary>
	private int state;
	/// <summary>
	/// Seconds until idle and walk swap; refilled with 10 to 20 seconds.
	/// </summary>
	private float idle_walk_timer = 10;
	private bool drift;
	/// <summary>
	/// Counts down only in state 3: the die animation plays from 1 second left, and the moose dies
	/// at 0.1.
	/// </summary>
	private float death_charge_time = 3.5f;
	/// <summary>
	/// These ranges are compared against squared distance, so sight_range 200 means about 14.1
	/// units, avoid_range 140 about 11.8 and charge_range 80 about 8.9.
	/// </summary>
	public float sight_range = 200;
	public float avoid_range = 140;
	public float charge_range = 80;
	public float distance_to_guy = 6;
	/// <summary>
	/// Charge speed multiplier, clamped each charge frame; set to 0.5 while idling or walking, so
	/// the next charge starts at the 0.8 floor.
	/// </summary>
	private float ram_speed = 1;
	private object threat;
	public Transform meat;
	public Transform skin;
	public Transform spear;
	public Transform spear_parent;
	public GameObject rag_prefab;
	private Transform stuck_spear;

	public virtual void Start()
	{
		animation.CrossFade("idle");
	}

	/// <summary>
	/// Posts the stored "pid" preference and the event id as form fields, waits for the request and
	/// prints any error.
	/// </summary>
	public virtual IEnumerator sendEventID(object e)
	{
		int pid = PlayerPrefs.GetInt("pid");
		WWWForm form2 = new WWWForm();
		form2.AddField("p",pid);
		form2.AddField("e",System.Convert.ToString(e));
		WWW w2 = new WWW("http://events.example/butler/add_iktsua_event.php",form2);
		yield return w2;
		if (w2.error != null)
		{
			print(w2.error);
		}
	}

	public virtual void Update()
	{
		// With no player object the whole frame is skipped, state 3 and 6 handling included, so
		// once OnCollisionEnter destroys the player the moose stops updating.
		threat = FindClosestThreat();
		if (threat == null) return;
		Vector3 to_threat = ((GameObject)threat).transform.position - transform.position;
		float sqr_distance = to_threat.sqrMagnitude;
		// 2500 is 50 squared, so the behaviour below runs within 50 units; farther away, any state
		// but 3 or 6 falls back to idle.
		if ((sqr_distance < 2500))
		{
			// The state blocks are separate ifs, not else-ifs, so a state set in one block is
			// handled by the later blocks in the same frame, e.g. 1 to 5 to 4.
			if ((state == 0) || (state == 1))
			{
				ram_speed = 0.5f;
				idle_walk_timer -= Time.deltaTime;
				if (idle_walk_timer <= 0)
				{
					idle_walk_timer = 10 + Random.Range(0f,10f);
					if (state == 0)
					{
						state = 1;
					}
					else if (state == 1)
					{
						state = 0;
					}
				}
				if (sqr_distance <= sight_range)
				{
					state = 5;
				}
				if (state == 0)
				{
					animation.CrossFade("idle");
				}
				else if (state == 1)
				{
					animation.CrossFade("walk");
					transform.Translate(Vector3.forward * 1.8f * Time.deltaTime);
				}
			}
			if (state == 5)
			{
				animation.CrossFade("alert");
				// Between 140 and 200 no branch fires and the moose stays alert; the last branch
				// only catches squared distances up to 80 when the threat isn't tagged Player.
				if ((sqr_distance < avoid_range) && (sqr_distance > charge_range))
				{
					state = 4;
				}
				else if ((sqr_distance <= charge_range) && (((GameObject)threat).tag == "Player"))
				{
					state = 2;
				}
				else if (sqr_distance >= sight_range)
				{
					state = 0;
				}
				else if (sqr_distance < avoid_range)
				{
					state = 4;
				}
			}
			if (state == 2)
			{
				if (((GameObject)threat).tag != "Player")
				{
					state = 5;
				}
				else
				{
					animation.CrossFade("run");
					if (sqr_distance >= sight_range)
					{
						state = 1;
					}
					var old_rotation = transform.rotation;
					transform.LookAt(((GameObject)threat).transform.position);
					var target_angle = transform.rotation.eulerAngles.y;
					transform.rotation = old_rotation;
					var current_angle = transform.rotation.eulerAngles.y;
					// angle_rotate with step 180 always returns the target, since the wrapped
					// difference never exceeds 180, so this is the absolute heading error in
					// degrees; under 45 the moose speeds up, otherwise it slows.
					if (Mathf.Abs(System.Convert.ToSingle(cycle(System.Convert.ToSingle(cycle(angle_rotate(current_angle,target_angle,180),-180,180)) - System.Convert.ToSingle(cycle(current_angle,-180,180)),-180,180))) < 45)
					{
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
					else if (ram_speed > 2.3f)
					{
						ram_speed = 2.3f;
					}
					// Turn rate falls as speed rises, e.g. ram_speed 0.8 gives 50 * 1.5 = 75
					// degrees per second.
					transform.rotation = Quaternion.Euler(0,System.Convert.ToSingle(angle_rotate(current_angle,target_angle,50 * (2.3f - ram_speed) * Time.deltaTime)),0);
					if (!drift)
					{
						// Forward speed is 6 * ram_speed, e.g. 13.8 units per second at 2.3, or
						// 8.97 in a drift zone.
						transform.Translate(Vector3.forward * Time.deltaTime * 6 * ram_speed);
					}
					else
					{
						transform.Translate(Vector3.forward * Time.deltaTime * 6 * ram_speed * 0.65f);
					}
				}
			}
			if (state == 4)
			{
				animation.CrossFade("walk");
				var old_rotation = transform.rotation;
				transform.LookAt(((GameObject)threat).transform.position);
				// Takes the yaw facing the threat and subtracts 180 to get the heading directly
				// away, reads it back, then restores the old rotation so only the 90 degree per
				// second turn below changes it.
				var angle_away = transform.rotation.eulerAngles.y - 180;
				var away_rotation = transform.rotation;
				var away_euler = away_rotation.eulerAngles;
				away_euler.y = angle_away;
				away_rotation.eulerAngles = away_euler;
				transform.rotation = away_rotation;
				var target_angle = transform.rotation.eulerAngles.y;
				transform.rotation = old_rotation;
				var current_angle = transform.rotation.eulerAngles.y;
				transform.rotation = Quaternion.Euler(0,System.Convert.ToSingle(angle_rotate(current_angle,target_angle,90 * Time.deltaTime)),0);
				transform.Translate(Vector3.forward * Time.deltaTime * 4);
				if (sqr_distance >= sight_range)
				{
					state = 1;
				}
				else if ((sqr_distance <= charge_range) && (((GameObject)threat).tag == "Player"))
				{
					state = 2;
				}
			}
		}
		else if (state != 6 && state != 3)
		{
			state = 0;
			animation.CrossFade("idle");
		}
		if (state == 3)
		{
			var old_rotation = transform.rotation;
			transform.LookAt(((GameObject)threat).transform.position);
			var target_angle = transform.rotation.eulerAngles.y;
			transform.rotation = old_rotation;
			var current_angle = transform.rotation.eulerAngles.y;
			// Same heading-error test as the charge, with a wider 65 degree cone and a 2.4 speed
			// cap; turning is 60 * (2.4 - ram_speed), so at top speed it can't turn.
			if (Mathf.Abs(System.Convert.ToSingle(cycle(System.Convert.ToSingle(cycle(angle_rotate(current_angle,target_angle,180),-180,180)) - System.Convert.ToSingle(cycle(current_angle,-180,180)),-180,180))) < 65)
			{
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
			else if (ram_speed > 2.4f)
			{
				ram_speed = 2.4f;
			}
			transform.rotation = Quaternion.Euler(0,System.Convert.ToSingle(angle_rotate(current_angle,target_angle,60 * (2.4f - ram_speed) * Time.deltaTime)),0);
			if (!drift)
			{
				transform.Translate(Vector3.forward * Time.deltaTime * 10 * ram_speed);
			}
			else
			{
				transform.Translate(Vector3.forward * Time.deltaTime * 10 * ram_speed * 0.65f);
			}
			death_charge_time -= Time.deltaTime;
			if (death_charge_time <= 1)
			{
				animation.CrossFade("die");
			}
			else
			{
				animation.CrossFade("run");
			}
			// The state changes to 6 here, so the meat and two skins spawn once, 5 units above the
			// moose.
			if (death_charge_time <= 0.1f)
			{
				state = 6;
				Instantiate(meat,transform.position + new Vector3(0,5,0),Quaternion.identity);
				Instantiate(skin,transform.position + new Vector3(0,5,0),Quaternion.identity);
				Instantiate(skin,transform.position + new Vector3(0,5,0),Quaternion.identity);
			}
		}
		else if (state == 6)
		{
			// Runs every frame while dead; making the collider a trigger stops further collisions.
			// stuck_spear is set by the spear hit that entered state 3.
			stuck_spear.tag = "spear2";
			gameObject.tag = "none";
			Destroy(rigidbody);
			gameObject.collider.isTrigger = true;
		}
	}

	/// <summary>
	/// Wraps val into [min, min + rounded(max - min)); C# % keeps the dividend's sign, so negatives
	/// are shifted up. E.g. cycle(-200, -180, 180): -20 % 360 = -20, +360 = 340, -180 gives 160.
	/// </summary>
	public virtual object cycle(object val, object min, object max)
	{
		var diff = Mathf.Round(System.Convert.ToSingle(max) - System.Convert.ToSingle(min));
		var cycled = ((System.Convert.ToSingle(val) - System.Convert.ToSingle(min)) % (diff));
		if (cycled < 0)
		{
			cycled += diff;
		}
		return cycled + System.Convert.ToSingle(min);
	}

	/// <summary>
	/// Steps angle toward target by at most speed degrees the short way round. E.g. angle 350,
	/// target 10, speed 5: the wrapped difference is 20, so it returns 355. Within one step it
	/// returns target itself.
	/// </summary>
	public virtual object angle_rotate(object angle, object target, object speed)
	{
		var diff_angle = System.Convert.ToSingle(cycle(System.Convert.ToSingle(target) - System.Convert.ToSingle(angle),-180,180));
		if (diff_angle < -System.Convert.ToSingle(speed))
		{
			return System.Convert.ToSingle(angle) - System.Convert.ToSingle(speed);
		}
		else if (diff_angle > System.Convert.ToSingle(speed))
		{
			return System.Convert.ToSingle(angle) + System.Convert.ToSingle(speed);
		}
		else
		{
			return target;
		}
	}

	/// <summary>
	/// Runs as a coroutine so the player branch can wait 10 seconds before die. A spear hit spawns
	/// spear_parent at the spear's pose, parents it to the moose and sends event 12.
	/// </summary>
	public virtual IEnumerator OnCollisionEnter(Collision other)
	{
		if (other.gameObject.tag == "spear" && state != 6)
		{
			state = 3;
			stuck_spear = (Transform)Instantiate(spear_parent,other.gameObject.transform.position,other.gameObject.transform.rotation);
			stuck_spear.parent = transform;
			Destroy(other.gameObject);
			StartCoroutine(sendEventID(12));
		}
		if (other.gameObject.tag == "Player" && state != 6)
		{
			Instantiate(rag_prefab,other.gameObject.transform.position,other.gameObject.transform.rotation);
			Destroy(GameObject.FindGameObjectWithTag("Player"));
			yield return new WaitForSeconds(10);
			die();
		}
	}

	public virtual void die()
	{
		// Picks the scene from the "room" preference; values other than 0 to 3 load nothing.
		PlayerPrefs.SetInt("load",1);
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
		return GameObject.FindGameObjectWithTag("Player");
	}

	public virtual void Main()
	{
	}
}
