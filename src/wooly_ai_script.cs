/*
 * Drives a charging beast through a small state machine held in state, where 2 is charging, 3 is a
 * dying charge and 6 is dead. Each frame, Update picks the Player-tagged object as the threat and
 * runs the branch for the current state. A spear hitting the beast while it charges moves it from
 * 2 to 3, and the death countdown then moves it to 6. Touching the player before state 6 removes
 * the player and, ten seconds later, reloads a scene. Drift trigger zones halve the forward speed
 * while the beast is inside them.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class wooly_ai_script : MonoBehaviour
{
	/// <summary>
	/// Only the values 2, 3 and 6 are used, and they only ever go forward.
	/// </summary>
	private int state = 2;
	private float idle_walk_timer = 10.0f;
	private bool drift;

	public object threat;
	public Transform meat, skin, spear, spear_parent;
	public GameObject rag_prefab;
	public float death_charge_time = 1.9f, sight_range = 200.0f, avoid_range = 140.0f, charge_range = 80.0f, distance_to_guy = 6.0f, ram_speed = 1.0f;
	public AudioClip[] sounds;
	
	private bool soundplayed = false;
	private Transform stuck_spear;

	public void Start()
	{
	}

	public IEnumerator sendEventID(object e)
	{
		// Posts the stored pid and the event code e as form fields, and only prints an error if
		// the request fails.
		int pid = PlayerPrefs.GetInt("pid");
		WWWForm form2 = new WWWForm();
		form2.AddField("p",pid);
		form2.GetType().InvokeMember("AddField", System.Reflection.BindingFlags.InvokeMethod, null, form2, new object[] {"e", e});
		WWW w2 = new WWW("http://events.example/butler/add_iktsua_event.php", form2);
		yield return w2;
		if (w2.error != null)
			print(w2.error);
	}

	public void Update()
	{
		threat = FindClosestThreat();
		if (threat == null) return;
		// Reads the threat's transform position by reflection to get the vector from the beast to
		// the player.
		Vector3 to_threat = (Vector3)(threat.GetType().GetProperty("transform").GetValue(threat, null)).GetType().GetProperty("position").GetValue(threat.GetType().GetProperty("transform").GetValue(threat, null), null) - transform.position;
		float sqr_distance = to_threat.sqrMagnitude;
		if (state == 2)
		{
			animation.CrossFade("charge");
			Quaternion old_rotation = transform.rotation;
			transform.GetType().InvokeMember("LookAt", System.Reflection.BindingFlags.InvokeMethod, null, transform, new object[] {(threat.GetType().GetProperty("transform").GetValue(threat, null)).GetType().GetProperty("position").GetValue(threat.GetType().GetProperty("transform").GetValue(threat, null), null)});
			float target_y = transform.rotation.eulerAngles.y;
			transform.rotation = old_rotation;
			float current_y = transform.rotation.eulerAngles.y;
			// angle_rotate with step 180 always returns the target, so this is the wrapped yaw
			// error. For example, current 350 and target 20 give 20 - (-10) = 30, which is under
			// 45, so the beast speeds up.
			if (Mathf.Abs(Convert.ToSingle(cycle(Convert.ToSingle(cycle(angle_rotate(current_y, target_y, 180), -180, 180)) - Convert.ToSingle(cycle(current_y, -180, 180)), -180, 180))) < 45)
				ram_speed += 0.01f;
			else
				ram_speed -= 0.005f;
			if (ram_speed < 0.8f)
				ram_speed = 0.8f;
			else if (ram_speed > 4.2f)
				ram_speed = 4.2f;
			// Random.Range(0, 15) gives 0 to 14, so the turn rate is 15 to 29 times (4.2 -
			// ram_speed) degrees per second. At full speed 4.2 the beast cannot turn, and at 0.8
			// it turns at least 51 degrees per second.
			transform.rotation = Quaternion.Euler(0, Convert.ToSingle(angle_rotate(current_y, target_y, (15 + UnityEngine.Random.Range(0, 15)) * (4.2f - ram_speed) * Time.deltaTime)), 0);
			// A squared distance of 600 is about 24.5 units. Farther away, the beast moves at
			// ram_speed divided by 2.2.
			if (sqr_distance < 600)
				if (!(drift))
					transform.Translate(Vector3.forward * Time.deltaTime * 5.5f * ram_speed);
				else
					transform.Translate(Vector3.forward * Time.deltaTime * 5.5f * ram_speed / 2);
			else
				transform.Translate(Vector3.forward * Time.deltaTime * 5.5f * ram_speed / 2.2f);
		}
		if (state == 3)
		{
			animation.CrossFade("charge");
			Quaternion old_rotation = transform.rotation;
			transform.GetType().InvokeMember("LookAt", System.Reflection.BindingFlags.InvokeMethod, null, transform, new object[] {(threat.GetType().GetProperty("transform").GetValue(threat, null)).GetType().GetProperty("position").GetValue(threat.GetType().GetProperty("transform").GetValue(threat, null), null)});
			float target_y = transform.rotation.eulerAngles.y;
			transform.rotation = old_rotation;
			float current_y = transform.rotation.eulerAngles.y;
			ram_speed -= 0.02f;
			if (ram_speed < 0.8f)
				ram_speed = 0.8f;
			else if (ram_speed > 4.2f)
				ram_speed = 4.2f;
			// It only steers while at least 1.7 seconds remain, so only for the first 0.2 seconds
			// with the default of 1.9.
			if (death_charge_time >= 1.7f)
				transform.rotation = Quaternion.Euler(0, Convert.ToSingle(angle_rotate(current_y, target_y, (15 + UnityEngine.Random.Range(0, 15)) * (4.2f - ram_speed) * Time.deltaTime)), 0);
			if (drift)
				transform.Translate(Vector3.forward * Time.deltaTime * 5.5f * ram_speed / 2);
			else
				transform.Translate(Vector3.forward * Time.deltaTime * 5.5f * ram_speed);
			death_charge_time -= Time.deltaTime;
			if ((death_charge_time <= 1.7f) && (!(soundplayed)))
			{
				audio.PlayOneShot(sounds[0]);
				soundplayed = true;
			}
			if (death_charge_time <= 1.7f)
				animation.CrossFade("Die");
			if (death_charge_time <= 0.1f)
			{
				// Leaving state 3 makes the meat and skin spawn only once, 5 units above the body.
				state = 6;
				Instantiate(meat, transform.position + new Vector3(0, 5, 0), Quaternion.identity);
				Instantiate(skin, transform.position + new Vector3(0, 5, 0), Quaternion.identity);
			}
		}
		if (state == 6)
		{
			// stuck_spear was set on the spear hit that led to state 3, so it is assigned here.
			stuck_spear.tag = "spear2";
			gameObject.tag = "none";
		}
	}

	[Boo.Lang.DuckTyped]
	public virtual object cycle(object val, object min, object max)
	{
		// Wraps val into the range [min, min + span). For example, cycle(190, -180, 180) gives 370
		// % 360 = 10, so the result is -170.
		float span = Mathf.Round(Convert.ToSingle(max) - Convert.ToSingle(min));
		float remainder = (Convert.ToSingle(val) - Convert.ToSingle(min)) % span;
		// C# % keeps the sign of the dividend, so a negative remainder is shifted up by one span.
		if (remainder < 0)
			remainder = remainder + span;
		return remainder + Convert.ToSingle(min);
	}

	[Boo.Lang.DuckTyped]
	public virtual object angle_rotate(object angle, object target, object speed)
	{
		// Moves angle toward target along the shorter way by at most speed degrees, and snaps to
		// target when within one step.
		float difference = Convert.ToSingle(cycle(Convert.ToSingle(target) - Convert.ToSingle(angle), -180, 180));
		float step = Convert.ToSingle(speed);
		if (difference < -step)
		{
			return Convert.ToSingle(angle) - step;
		}
		else if (difference > step)
		{
			return Convert.ToSingle(angle) + step;
		}
		else
		{
			return target;
		}
	}

	public void OnCollisionEnter(Collision other)
	{
		// Checking for state 2 means only the first spear counts, and later hits are ignored.
		if ((other.gameObject.tag == "spear") && (state == 2))
		{
			StartCoroutine(sendEventID(15));
			state = 3;
			mammoth_manager.num_killed += 1;
			// The spear is replaced by a copy of spear_parent, parented to the beast so it moves
			// with it.
			stuck_spear = (Transform)Instantiate(spear_parent, other.gameObject.transform.position, other.gameObject.transform.rotation);
			stuck_spear.parent = transform;
			Destroy(other.gameObject);
		}
	}

	public IEnumerator OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "drift")
			drift = true;
		// A collision is only deadly before state 6. Unity runs this trigger handler as a
		// coroutine, so the wait below does not block.
		if (other.tag == "Player" && state != 6)
		{
			Instantiate(rag_prefab, other.transform.position, other.transform.rotation);
			Destroy(other.gameObject);
			yield return new WaitForSeconds(10);
			die();
		}
	}

	public virtual void die()
	{
		// Room values 0 to 3 map to scenes, and any other value loads nothing.
		PlayerPrefs.SetInt("load", 1);
		if (PlayerPrefs.GetInt("room") == 0)
			Application.LoadLevel("Town");
		else if (PlayerPrefs.GetInt("room") == 1)
			Application.LoadLevel("test_scene");
		else if (PlayerPrefs.GetInt("room") == 2)
			Application.LoadLevel("bear_fight");
		else if (PlayerPrefs.GetInt("room") == 3)
			Application.LoadLevel("wooly_fight");
	}

	public void OnTriggerExit(Collider other)
	{
		if (other.gameObject.tag == "drift")
			drift = false;
	}

	public virtual GameObject FindClosestThreat()
	{
		return GameObject.FindGameObjectWithTag("Player");
	}
}
