/*
 * Unity behaviours for one game that move objects, react to triggers and collisions, and switch
 * scenes by name. Progress passes between scenes through PlayerPrefs keys such as lifestage, room,
 * load, pid and saved coordinates, which the triggers read and write before a scene change. The
 * ram behaviour picks its nearest threat each frame and moves between integer states by comparing
 * squared distance with scale-adjusted ranges. It steers with the cycle and angle_rotate helpers
 * and enters a timed dying run when a spear collides with it. Two behaviours post numbered events
 * with the stored pid through a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityScript.Lang;

/// <summary>
/// Circles the object around the world origin: each frame the yaw grows by 0.2 degrees, so the step
/// is per frame rather than per second, and the radius offset is rotated by that yaw to give the
/// new position.
/// </summary>
[Serializable]
public class BirdScript : MonoBehaviour
{
	public float timer = 1.0f;
	public Quaternion rotation;
	public Vector3 radius = new Vector3(45, 0, 0);
	public float currentRotation;
	public float delay;
	public virtual void  Update ()
	{

		currentRotation = currentRotation + 0.2f;
		rotation.eulerAngles = new Vector3(0, currentRotation, 0.2f); 
		transform.LookAt(new Vector3(0, 0, 0)); 
		// Rotating radius by the stored quaternion keeps the object on a circle of length |radius|
		// about the origin; at yaw 90 the default (45,0,0) maps to roughly (0,0,-45).
		transform.position = rotation * radius; 
	}

	public virtual void  Main (){}
}

/// <summary>
/// Plays the Sink clip on the object's Animation component once, when the behaviour starts.
/// </summary>
[Serializable]
public class BoatDie : MonoBehaviour
{
	public BoatDie (){}
	public virtual void Start ()
	{
		animation.Play("Sink"); 
	}

	public virtual void  Main (){}
}

[Serializable]
public class LookAt : MonoBehaviour
{
	public Transform target;
	public LookAt (){}
	public virtual void  Update ()
	{
		// An unassigned or destroyed target makes this check false and leaves the rotation
		// unchanged.
		if (target)
		{
			// The target's x and z are combined with this object's own y, so the turn is about the
			// vertical axis only and never tilts.
			transform.LookAt(new Vector3(target.position.x, transform.position.y, target.position.z)); 
		}
		 
	}

	public virtual void  Main (){}
}

[Serializable]
public class MamothCutscene : MonoBehaviour
{
	public float myTimer;
	public MamothCutscene ()
	{
		myTimer = 5f; 
	}

	/// <summary>
	/// Leaves for wooly_fight when the Jer button goes down or once myTimer, set to 5 seconds in
	/// the constructor, has run out.
	/// </summary>
	public virtual void  Update ()
	{

		if (Input.GetButtonDown("Jer"))
		{
			Application.LoadLevel("wooly_fight"); 
		}		 
		// The timer stops counting at or below zero; starting at 0.01 with a deltaTime of 0.02
		// leaves -0.01, which still triggers the load below.
		if(myTimer > 0 )
		{
			myTimer = myTimer - Time.deltaTime; 
		}

		if( myTimer <= 0)
		{
			Application.LoadLevel("wooly_fight"); 
		}		     
	}

	public virtual void  Main (){}
}

/// <summary>
/// Moves this object to where the mouse ray meets the horizontal plane through the player, lifts it
/// one unit above the player's height, and publishes that spot in the static aim_point.
/// </summary>
[Serializable]
public class mouse_follow : MonoBehaviour
{
	/// <summary>
	/// Static, so every instance shares the last written point and other scripts can read it
	/// without a reference.
	/// </summary>
	[NonSerialized]
	public static Vector3 aim_point;
	[NonSerialized]
	public static Vector3 heading;
	/// <summary>
	/// Held as object, so its renderer is read and written through the runtime property helpers in
	/// Update.
	/// </summary>
	object aimer;
	GameObject player;
	int spearCollidableLayer;

	public mouse_follow (){}

	public virtual void  Start ()
	{
		aimer = transform.Find("Aimer").gameObject; 
		player = GameObject.FindGameObjectWithTag("Player"); 
		// A one-bit layer mask: if SpearCollidable were layer 8 the mask would be 1 << 8 = 256.
		spearCollidableLayer = 1 << LayerMask.NameToLayer("SpearCollidable"); 
	}

	public virtual void  Update ()
	{
		// The aimer's renderer is hidden while backpack.on is true and shown otherwise.
		RuntimeServices.SetProperty(UnityRuntimeServices.GetProperty(aimer, "renderer"), "enabled", !backpack.on); 
		UnityRuntimeServices.PropagateValueTypeChanges(new UnityRuntimeServices.ValueTypeChange[]{new UnityRuntimeServices.MemberValueTypeChange(aimer, "renderer", UnityRuntimeServices.GetProperty(aimer, "renderer"))}); 
		// The plane passes through the player with an upward normal, so any hit point lies at the
		// player's height.
		Plane playerPlane = new Plane(Vector3.up, player.transform.position); 
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition); 
		float hitdist = 0.0f; 
		// If the ray misses the plane, for example when it runs parallel to it, the position from
		// the previous frame is kept.
		if (playerPlane.Raycast(ray, out hitdist))
		{
			transform.position = ray.GetPoint(hitdist);
		}
		 
		Vector3 aimerPosition = transform.position; 
		// The height is overridden after the raycast, so the aimer sits one unit above the player
		// whether or not the ray hit.
		aimerPosition.y = player.transform.position.y + 1; 
		transform.position = aimerPosition; 
		Vector3 headingTemp = transform.position - player.transform.position; 
		headingTemp.Normalize();
		aim_point = transform.position; 	     
	}

	public virtual void  Main (){}
}

/// <summary>
/// Trigger at the town edge: a player whose lifestage is not 0 is saved and sent to test_scene,
/// while a lifestage-0 player gets an on-screen alert instead.
/// </summary>
[Serializable]
public class OutOfTown : MonoBehaviour
{
	public Texture tut_cant_leave;
	public OutOfTown (){}
	public  virtual void  Start ()
	{
		// Reports event id 2 once, when the trigger object starts.
		StartCoroutine(sendEventID(2)); 
	}

	/// <summary>
	/// Posts the stored pid as field p and the given id as field e, waits for the request to finish
	/// and prints any error; the response body is not read.
	/// </summary>
	public virtual IEnumerator sendEventID(object e)
	{
		int pid = PlayerPrefs.GetInt("pid");
		WWWForm form = new WWWForm();
		form.AddField("p", pid);
		UnityRuntimeServices.Invoke(form, "AddField", new object[] {"e", e}, typeof(MonoBehaviour));
		WWW w = new WWW("http://game-events.example/butler/add_iktsua_event.php", form);
		yield return w;
		if (w.error != null)
			print(w.error);
		yield break;
	}
	public virtual void  Update ()
	{
	}

	public virtual void  OnTriggerEnter ( Collider thing )
	{
		if (thing.gameObject.tag == "Player" && PlayerPrefs.GetInt("lifestage") != 0)

		{
			// Writes load flag 1, room 1, spawn coordinates (1100,10,254), the backpack's skins
			// and meat cast to int, and lifestage 2 before the scene change.
			PlayerPrefs.SetInt("load", 1); 
			PlayerPrefs.SetInt("room", 1); 
			PlayerPrefs.SetInt("x", 1100); 
			PlayerPrefs.SetInt("y", 10); 
			PlayerPrefs.SetInt("z", 254); 
			PlayerPrefs.SetInt("coats", (int)backpack.skins); 
			PlayerPrefs.SetInt("meat", (int)backpack.meat); 
			PlayerPrefs.SetInt("lifestage", 2); 
			Application.LoadLevel("test_scene"); 
		}
		else
			if (thing.gameObject.tag == "Player" && UnityScript.Lang.Extensions.get_length(GameObject.FindGameObjectsWithTag("tut")) == 0)

			{

			GameObject tut = new GameObject();
			// The alert component is added by name and its splash_texture set through runtime
			// property access, since its type is not referenced directly here.
			Component tut_alert  = tut.AddComponent("alert");
			tut.transform.tag = "tut";
			RuntimeServices.SetProperty(tut_alert.GetComponent("alert"), "splash_texture", tut_cant_leave); 

			}
	}

	public virtual void  Main (){}
}

/// <summary>
/// Drives a ram by an integer state: 0 idles, 1 walks forward, 5 plays the alert, 2 runs at the
/// player, 4 runs directly away from the threat, 3 is the run after a spear hit and 6 is the body.
/// </summary>
[Serializable]
public class RamAiScript : MonoBehaviour
{
	public int state;
	/// <summary>
	/// Counts down during states 0 and 1; when it expires they swap and it resets to 10 to 20
	/// seconds.
	/// </summary>
	float idle_walk_timer = 10.0f;
	/// <summary>
	/// Set while inside a trigger tagged drift; then every forward move is scaled by 0.65.
	/// </summary>
	bool drift;
	/// <summary>
	/// Counts down only in state 3: at 1 second the die animation and sound start, at 0.1 the ram
	/// becomes state 6.
	/// </summary>
	float death_charge_time = 3.0f;
	public float sight_range = 200.0f;
	public float avoid_range = 140.0f;
	public float charge_range = 80.0f;
	/// <summary>
	/// Starts at 6 but FindClosestThreat overwrites it on each call with the squared distance to
	/// the player.
	/// </summary>
	public float distance_to_guy = 6.0f;
	/// <summary>
	/// Each forward move is 6 * ram_speed * deltaTime; states 2 and 4 clamp it to
	/// scale*0.8..scale*2.2 and state 3 to scale*0.8..scale*2.5.
	/// </summary>
	float ram_speed = 1.0f;
	object threat;
	bool die_sound_played = false;
	public GameObject skin;
	public GameObject spear;
	/// <summary>
	/// The spear copy attached on a spear hit; state 6 retags it spear2.
	/// </summary>
	GameObject stuck_spear;
	public GameObject spear_parent;
	public GameObject rag_prefab;

	public AudioClip alert_sound;
	public  AudioClip idle_sound;
	public  AudioClip die_sound;
	public  AudioClip run_sound;
	public bool alert_sound_played;
	public bool idle_sound_played;

	public bool alerted;
	/// <summary>
	/// Per-ram offset of 150*scale truncated to int, added to each range before the scale factor is
	/// applied.
	/// </summary>
	int random_range;

	bool sense = true;

	float scale;

	public virtual void  Start ()
	{
		die_sound_played = false;
		// Example: scale 1.2 gives random_range 180 and a sight threshold of 1.2*(200+180) = 456
		// against the squared distance.
		scale = UnityEngine.Random.Range(0.5f, 1.5f); 
		random_range = (int)(150 * scale);
		transform.localScale = transform.localScale * scale;

		idle_walk_timer = 10.0f + UnityEngine.Random.Range(0, 10f); 
		animation.CrossFade("idle"); 
		alerted = false;
		threat = FindClosestThreat(); 
	}

	/// <summary>
	/// Same event post as in OutOfTown; called with id 11 when a spear hits.
	/// </summary>
	public virtual IEnumerator sendEventID(object e)
	{
		int pid = PlayerPrefs.GetInt("pid");
		WWWForm form = new WWWForm();
		form.AddField("p", pid);
		UnityRuntimeServices.Invoke(form, "AddField", new object[] {"e", e}, typeof(MonoBehaviour));
		WWW w = new WWW("http://game-events.example/butler/add_iktsua_event.php", form);
		yield return w;
		if (w.error != null)
			print(w.error);
		yield break;
	}

	public virtual void  Update ()
	{
		if(sense)
		threat = FindClosestThreat(); 
			 
		sense = !sense;

		// With no player, FindClosestThreat returns null and this return also halts the dying run
		// and the state-6 steps until a player exists again.
		threat = FindClosestThreat(); 
		if (threat == null) return;
		// Squared distance to the threat; every test below compares it with scale*(range +
		// random_range) values.
		object distance_vector = RuntimeServices.InvokeBinaryOperator("op_Subtraction", UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(threat, "transform"), "position"), transform.position); 
		object sqr_distance = UnityRuntimeServices.GetProperty(distance_vector, "sqrMagnitude"); 

		// This is full sight (the biggie)
		if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", sqr_distance, (12500))))
		{
			// Idle and walk share one timer and flip when it reaches zero; within sight range the
			// state is then overridden to 5 below.
			if (state == 0 || state == 1)
			{
				// A later charge or flight therefore starts from 0.5, raised at once to scale*0.8
				// when that is larger.
				ram_speed = 0.5f; 
				idle_walk_timer = idle_walk_timer - Time.deltaTime; 
				if (!(idle_walk_timer > 0))
				{
					idle_walk_timer = 10.0f + UnityEngine.Random.Range(0, 10f); 
					if (state == 0)
					{
						state = 1; 
					}
					else
					{
						state = 0; 
					}
					 
				}
				 

				// The inside full sight (The mediumish size)
				if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThanOrEqual", sqr_distance, (scale * (sight_range + random_range)))))
				{
					state = 5; 
				}
				 
				if (state == 0)
				{
					animation.CrossFade("idle"); 
					// idle_sound_played is cleared whenever the ram is outside states 0 and 1, so
					// the idle sound plays once each time the ram comes back to idle.
					if (!idle_sound_played)
					{
					idle_sound_played = true;
					audio.Stop();
					audio.PlayOneShot(idle_sound);
					}
				}
				if (state == 1)
				{
					animation.CrossFade("walk"); 
					transform.Translate(Vector3.forward * scale * 1.8f * Time.deltaTime); 
				}
				 
			}
			else 
			{
				idle_sound_played = false;
			}
			// State 5 reclassifies in order: flee between charge and avoid range, charge within
			// charge range if the threat is the player, idle beyond sight range, else flee within
			// avoid range. With scale 1 and random_range 150 (avoid 290, charge 230, sight 350):
			// 260 gives 4, 200 with the player gives 2, 200 with a wolf gives 4, 300 stays 5.
			if (state == 5)
			{
				if(!alert_sound_played)
				{
					alert_sound_played = true;
					audio.Stop();
					audio.PlayOneShot(alert_sound);
				}
				animation.CrossFade("alert"); 
				// the setup the states when they get close to you
				if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", sqr_distance, (scale * (random_range + avoid_range)))) && RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", sqr_distance, (scale * (charge_range + random_range)))))
				{
					state = 4; 
				}
				else 
					if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThanOrEqual", sqr_distance, (scale * (charge_range + random_range)))) && RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(threat, "tag"), "Player"))
					{
						state = 2; 
					}
					else 
						if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThanOrEqual", sqr_distance, (scale * (random_range + sight_range)))))
						{
							state = 0; 
						}
						else 
							if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", sqr_distance, (scale * (random_range + avoid_range)))))
							{
								state = 4; 
							}
				 
			}
			else 
			{
				alert_sound_played = false;
			}

			// ------IF close enough to charge
			if (state == 2)
			{
				// Restarts run_sound whenever the audio source has stopped.
				if(!audio.isPlaying)
				{
					audio.clip = run_sound;
					audio.Play();
				}
				// A wolf or dog as the nearest threat sends the ram back to alert, so only the
				// player is chased.
				if (!RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(threat, "tag"), "Player"))
				{
					state = 5; 
				}
				else 
				{
					animation.CrossFade("run"); 

					//--- Too far from player - stop pursuing !
					if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThanOrEqual", sqr_distance, (scale * (sight_range + random_range)))))
					{
						state = 1; 
					}
					 

					// ------------ TURN BASED ON TURN SPEED ---------------
					Quaternion oldRot = transform.rotation;
					// LookAt is used only to read the yaw that would face the threat; the old
					// rotation is restored right after.
					UnityRuntimeServices.Invoke(transform, "LookAt", new object[] {UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(threat, "transform"), "position")}, typeof(MonoBehaviour));
					float desiredRotation = transform.rotation.eulerAngles.y;
					transform.rotation = oldRot;
					float currentRotation = transform.rotation.eulerAngles.y;

					// ---- If the ram is facing its target, speed up
					if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", UnityRuntimeServices.Invoke(typeof(Mathf), "Abs", new object[] {cycle(RuntimeServices.InvokeBinaryOperator("op_Subtraction", cycle(angle_rotate(currentRotation, desiredRotation, 180), -180, 180), cycle(currentRotation, -180, 180)), -180, 180)}, typeof(MonoBehaviour)), (float)(45))))
					{
						// With speed 180 angle_rotate always returns the desired yaw, so the test
						// is whether the wrapped gap is under 45 degrees: current 350 and desired
						// 20 give -10 - 20 = -30, absolute 30, so the ram speeds up.
						ram_speed = ram_speed + 0.01f; 
					}
					

					// Passive
					else 
					{
						ram_speed = ram_speed - 0.01f; 
						
					}

					// --- Make sure ram is moving all the time
					if (!(ram_speed >= (scale * 0.8f)))
					{
						ram_speed = scale * 0.8f; 
					}
					else if (!(ram_speed <= (scale * 2.2f)))
					{
						ram_speed = (scale * 2.2f); 
					}

					// -------- MAKE THE CHANGES
					transform.rotation = Quaternion.Euler(0, RuntimeServices.UnboxSingle(angle_rotate(currentRotation, desiredRotation, ((((50 * ((scale * 2.2f) - ram_speed)) * Time.deltaTime))))), 0); 

					// The turn step above is 50*(scale*2.2 - ram_speed)*deltaTime degrees, so a
					// faster ram turns more slowly: scale 1 at speed 0.8 turns 70 degrees per
					// second, and at the top speed 2.2 it stops turning.
					if (!drift)
						transform.Translate(Vector3.forward * Time.deltaTime * 6f * ram_speed); 
					else transform.Translate(Vector3.forward * Time.deltaTime * 6f * ram_speed * 0.65f);
	
				}
				 
			}
			 
			// Flight aims at the facing yaw minus 180; writing it through eulerAngles and reading
			// it back brings it into 0..360, so 30 becomes -150 and reads back as 210.
			if (state == 4)
			{
				animation.CrossFade("run"); 
				Quaternion oldRot = transform.rotation;
				UnityRuntimeServices.Invoke(transform, "LookAt", new object[] {UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(threat, "transform"), "position")}, typeof(MonoBehaviour));
				float desiredRotation = transform.rotation.eulerAngles.y - 180;
				Quaternion awayRot = transform.rotation;
				Vector3 awayAngles = awayRot.eulerAngles;
				awayAngles.y = desiredRotation;
				awayRot.eulerAngles = awayAngles;
				transform.rotation = awayRot;
				desiredRotation = transform.rotation.eulerAngles.y;
				transform.rotation = oldRot;
				float currentRotation = transform.rotation.eulerAngles.y;
				if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", UnityRuntimeServices.Invoke(typeof(Mathf), "Abs", new object[] {cycle(RuntimeServices.InvokeBinaryOperator("op_Subtraction", cycle(angle_rotate(currentRotation, desiredRotation, 180), -180, 180), cycle(currentRotation, -180, 180)), -180, 180)}, typeof(MonoBehaviour)), (float)(45))))
				{
					// Facing away within 45 degrees raises the speed by deltaTime each frame and
					// marks the ram alerted; unlike state 2, the speed is never lowered here.
					ram_speed =  ram_speed + Time.deltaTime ; 
					alerted = true;
				}

				if (!(ram_speed >= (scale * 0.8f)))
				{
					ram_speed = scale * 0.8f; 
				}

				else if (!(ram_speed <= (scale * 2.2f)))
					{
						ram_speed = (scale * 2.2f); 
					}

				transform.rotation = Quaternion.Euler(0, RuntimeServices.UnboxSingle(angle_rotate(currentRotation, desiredRotation, ((((50 * ((scale * 2.2f) - ram_speed)) * Time.deltaTime))))), 0); 

				if (!drift)
					transform.Translate(Vector3.forward * Time.deltaTime * 6f * ram_speed); 
				else 
						transform.Translate(Vector3.forward * Time.deltaTime * 6f *ram_speed* 0.65f); 

				// Leaving sight range turns the flight into a walk; coming within charge range of
				// the player turns it into a charge.
				if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThanOrEqual", sqr_distance, (scale * (sight_range + random_range)))))
				{
					state = 1; 
					alerted = false;
				}
				else 
					if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThanOrEqual", sqr_distance, (scale *(random_range + charge_range)))) && RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(threat, "tag"), "Player"))
					{
						state = 2; 
					}
			}
			 
		}
		else if (state != 6 && state != 3)
		{
			// Beyond the full-sight distance any ram not in state 3 or 6 falls back to idle, so
			// the dying run and the body continue unaffected.
			state = 0; 
			alerted = false;
			animation.CrossFade("idle"); 
			
		}

		// Steers toward the threat as the charge does, but with a 2.5*scale speed cap and a turn
		// factor of 105 instead of 50.
		if (state == 3)
		{
			
			
			Quaternion oldRot = transform.rotation;
			UnityRuntimeServices.Invoke(transform, "LookAt", new object[] {UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(threat, "transform"), "position")}, typeof(MonoBehaviour));
			
			float desiredRotation = transform.rotation.eulerAngles.y;
			transform.rotation = oldRot;
			float currentRotation = transform.rotation.eulerAngles.y;
			// The dying run uses a 65 degree facing window.
			if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", UnityRuntimeServices.Invoke(typeof(Mathf), "Abs", new object[] {cycle(RuntimeServices.InvokeBinaryOperator("op_Subtraction", cycle(angle_rotate(currentRotation, desiredRotation, 180), -180, 180), cycle(currentRotation, -180, 180)), -180, 180)}, typeof(MonoBehaviour)), (float)(65))))
			{
				ram_speed = ram_speed + 0.01f; 
			}
			

			// Passive
			else 
			{
				ram_speed = ram_speed - 0.01f; 
				
			}

			// --- Make sure ram is moving all the time
			if (!(ram_speed >= (scale * 0.8f)))
			{
				ram_speed = scale *0.8f; 
			}
			else if (!(ram_speed <= (scale * 2.5f)))
				{
						ram_speed = scale * 2.5f; 
				}

			// -------- MAKE THE CHANGES
			transform.rotation = Quaternion.Euler(0, RuntimeServices.UnboxSingle(angle_rotate(currentRotation, desiredRotation, ((((105 * ((scale * 2.5f) - ram_speed)) * Time.deltaTime))))), 0); 
			

			if (!drift)
					transform.Translate(Vector3.forward * Time.deltaTime * 6f * ram_speed); 
			else transform.Translate(Vector3.forward * Time.deltaTime * 6f * (ram_speed*0.65f)); 

			// From the initial 3 seconds, the die animation and sound begin after about 2 seconds
			// and state 6 follows about 0.9 seconds later.
			death_charge_time = death_charge_time - Time.deltaTime; 
			if((!audio.isPlaying)&& !die_sound_played)
			{
				audio.clip = run_sound;
				audio.Play();
			}

			if (!(death_charge_time > 1.0f))
			{
				animation.CrossFade("die"); 
				if(!die_sound_played)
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

			if (!(death_charge_time > 0.1f))
			{
				state = 6; 
				// A ram with scale above 1 drops two skins, others one; each spawns 5 units above
				// the ram.
				if(scale >1f){

				Instantiate(skin, transform.position + new Vector3(0, 5, 0), Quaternion.identity);
				}
				Instantiate(skin, transform.position + new Vector3(0, 5, 0), Quaternion.identity);
			}
			

		}
		
		
		
		else 
			if (state == 6)
			{
				// Runs every frame in state 6: the rigidbody is removed, the collider becomes a
				// trigger, the ram is tagged none and the attached spear spear2.
				Destroy(rigidbody); 
				gameObject.collider.isTrigger = true;
				gameObject.tag = "none"; 
				stuck_spear.tag = "spear2"; 
			}
	}
	
	//Wraps a value into the range from min to max.
	[DuckTyped]
	public virtual object cycle(object val, object min, object max)
	{
		// The range is rounded before the modulus and a negative remainder is shifted up by one
		// range, so results fall in [min, max): cycle(190,-180,180) gives 370 % 360 = 10, then
		// -170; cycle(-200,-180,180) gives -20, then 340, then 160.
		float range = Mathf.Round(RuntimeServices.UnboxSingle((RuntimeServices.InvokeBinaryOperator("op_Subtraction", max, min))));
		object remainder = RuntimeServices.InvokeBinaryOperator("op_Modulus", RuntimeServices.InvokeBinaryOperator("op_Subtraction", val, min), range);
		if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", remainder, (0))))
		{
			remainder = RuntimeServices.InvokeBinaryOperator("op_Addition", remainder, range); 
		}
		return RuntimeServices.InvokeBinaryOperator("op_Addition", remainder, min); 
	}

	/// <summary>
	/// Steps angle toward target by at most speed degrees the shorter way: the signed gap is
	/// wrapped to [-180,180) and, if it exceeds speed either way, angle moves by speed, otherwise
	/// target is returned. Angle 350, target 10, speed 5 gives gap 20, so 355; the result is not
	/// rewrapped.
	/// </summary>
	[DuckTyped]
	public virtual object angle_rotate(object angle, object target, object speed)
	{
		object distance = cycle(RuntimeServices.InvokeBinaryOperator("op_Subtraction", target, angle), -180, 180); 
		return (!RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", distance, RuntimeServices.InvokeUnaryOperator("op_UnaryNegation", speed))))?(!RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", distance, speed)))?target:RuntimeServices.InvokeBinaryOperator("op_Addition", angle, speed):RuntimeServices.InvokeBinaryOperator("op_Subtraction", angle, speed); 
	}

	/// <summary>
	/// A spear hit outside state 6 starts the dying run, reports event 11 and swaps the flying
	/// spear for a spear_parent copy parented to the ram at the same pose. Touching the player
	/// outside state 6, even during the dying run, spawns rag_prefab at the player's pose and
	/// destroys the player.
	/// </summary>
	public virtual void  OnCollisionEnter ( Collision other )
	{
		if (other.gameObject.tag == "spear" && state != 6 )
		{
			state = 3; 
			StartCoroutine(sendEventID(11));
			//-------- ATTACH SPEAR -----------

			stuck_spear = (GameObject)Instantiate(spear_parent, other.gameObject.transform.position, other.gameObject.transform.rotation); 
			stuck_spear.transform.parent = transform; 

			//----------- Destroy spear flying thru the air ----
			Destroy(other.gameObject); 
		}

		if (other.gameObject.tag == "Player" && state != 6)
		{
			Instantiate(rag_prefab, other.gameObject.transform.position, other.gameObject.transform.rotation); 
			Destroy(GameObject.FindGameObjectWithTag("Player")); 
		}
		 
	}
	/// <summary>
	/// Sets the load flag and loads the scene for the saved room: 0 Town, 1 test_scene, 2
	/// bear_fight, 3 wooly_fight; any other room loads nothing.
	/// </summary>
	public virtual void  die (){
		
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

	public virtual void  OnTriggerEnter ( Collider other )
	{
		if (other.gameObject.tag == "drift")
		{
			drift = true; 
		} 
	}

	public virtual void  OnTriggerExit ( Collider other )
	{
		if (other.gameObject.tag == "drift")
		{
			drift = false; 
		}
	}

	/// <summary>
	/// Returns the player, or null when nothing is tagged Player; only within squared distance 5000
	/// of the player can a wolf or dog be returned instead.
	/// </summary>
	public virtual GameObject FindClosestThreat()
	{
		
		float closest_distance = Mathf.Infinity;
		object distance_vector = null;
		object sqr_magnitude = null;
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player == null) return null;

		Vector3 to_player = player.transform.position - transform.position;
		distance_to_guy = to_player.sqrMagnitude;
		GameObject ret;
		GameObject closest = null;

		if (distance_to_guy <= 5000) {
			var wolves = GameObject.FindGameObjectsWithTag ("wolf");
			var dogs = GameObject.FindGameObjectsWithTag ("dog");

			// Get the closest wolf/dog/player
			foreach (GameObject threat in Enumerable.Concat<GameObject>(wolves, dogs)) {
				// Candidates are compared by squared distance; closest_distance holds the smallest
				// seen so far.
				distance_vector = threat.transform.position - transform.position; 
				sqr_magnitude = UnityRuntimeServices.GetProperty(distance_vector, "sqrMagnitude");
				if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", sqr_magnitude, (closest_distance)))) {
					closest = threat; 
					closest_distance = RuntimeServices.UnboxSingle(sqr_magnitude);
				} 

			}
			// The player is returned unless some wolf or dog is at least as close. On a tie the
			// animal wins. If no wolf or dog exists, closest_distance stays Infinity and the
			// player is returned.
			ret = distance_to_guy >= closest_distance ? closest : player;
		} else {
			ret = player;
		}
		return ret; 
		 
	}
	
	public virtual void  Main (){
		
	}
}

/// <summary>
/// Spawns Good_prefab at this object's position and rotation each time a collider tagged spear
/// enters its trigger, so repeated entries spawn repeated copies.
/// </summary>
[Serializable]
public class CollideWithSpear : MonoBehaviour
{

	public GameObject Good_prefab;


	public CollideWithSpear (){}
	public virtual void Start (){}
	public virtual void  OnTriggerEnter ( Collider other )
	{
		if (other.gameObject.tag == "spear")
		{
			Instantiate(Good_prefab, transform.position, transform.rotation); 
		}		 
	}

	public virtual void  Main (){}
}

/// <summary>
/// Moves a lifestage-3 player on to lifestage 4 and loads Town; other lifestages pass through
/// without effect.
/// </summary>
[Serializable]
public class enter_village_script : MonoBehaviour
{
	public enter_village_script (){}
	public virtual void  OnTriggerEnter ( Collider thing )
	{

		if (thing.gameObject.tag == "Player" && PlayerPrefs.GetInt("lifestage") == 3)

		{
			PlayerPrefs.SetInt("lifestage", 4); 
			Application.LoadLevel("Town"); 
		} 
	}

	public virtual void  Main (){}
}
