/*
 * Drives a yak as an integer state machine run from Update: 0 idles, 1 walks, 5 is alert, 2
 * charges the Player, 4 flees, 7 runs with an alerted herd mate, 3 is the speared death charge and
 * 6 is dead. Each frame it looks up the nearest other yak and the nearest threat, then picks a
 * branch by comparing squared distance with ranges that depend on the random size set in Start.
 * OnCollisionEnter starts the death charge on a spear hit and logs an event through sendEventID.
 * The cycle and angle_rotate helpers turn the yak toward a goal yaw one bounded step at a time.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityScript.Lang;
using Boo.Lang.Runtime;
[Serializable]
public class yak_ai_script : MonoBehaviour
{

	/// <summary>
	/// Start does not assign it, so it begins at 0 (idle) unless set in the Inspector.
	/// </summary>
	public int state;
	float idle_walk_timer = 10f;
	/// <summary>
	/// True while inside a drift-tagged trigger, and cuts every forward move to 65%.
	/// </summary>
	bool drift;
	float death_charge_time = 3f;
	/// <summary>
	/// sight_range, avoid_range and charge_range are each added to random_range and multiplied by
	/// scale before being compared with squared distances; at scale 1 they give 350, 290 and 230.
	/// </summary>
	public float sight_range = 200f;
	public float avoid_range = 140f;
	public float charge_range = 80f;
	/// <summary>
	/// FindClosestThreat overwrites this with the squared distance to the Player.
	/// </summary>
	public float distance_to_guy = 6f;
	/// <summary>
	/// Speed multiplier, clamped per state to between 0.8 and 2.2 times scale (2.5 times in state
	/// 3); a higher value also slows turning.
	/// </summary>
	float ram_speed = 1f;
	GameObject threat;
	/// <summary>
	/// Holds a boxed false instead of a GameObject when no other yak exists, so it is always tested
	/// with is.
	/// </summary>
	object yak_buddy;
	public Transform meat;
	public Transform skin;
	public bool alert_sound_played;
	public bool idle_sound_played;
	bool die_sound_played;
	public Transform spear;
	Transform stuck_spear;
	public Transform spear_parent;
	public GameObject rag_prefab;
	public AudioClip alert_sound;
	public AudioClip idle_sound;
	public AudioClip die_sound;
	public AudioClip run_sound;
	int random_range;
	public bool alerted=false;
	/// <summary>
	/// Flips every frame, so the lookup at the top of Update runs on alternate frames.
	/// </summary>
	bool sense=true;
	float scale;
	
	public void Start ()
{
	die_sound_played = false;
	scale = UnityEngine.Random.Range(.5f, 1.5f);
	// For example, a scale of 1.2 gives 180.
	random_range = (int)(150*scale);
	transform.localScale = transform.localScale* scale;
	// Staggers the idle/walk swaps of different yaks over 10 to 20 seconds.
	idle_walk_timer = 10f + UnityEngine.Random.Range(0,10f);
	animation.CrossFade("idle");
	alerted=false;
	yak_buddy = FindClosestHerdMember();
	threat = FindClosestThreat();
}

/// <summary>
/// Posts the stored pid and the event id as form fields p and e, waits for the request, and prints
/// any error.
/// </summary>
public IEnumerator sendEventID(object e)
{
	int pid = PlayerPrefs.GetInt("pid");
	WWWForm form = new WWWForm();
	form.AddField("p", pid);
	form.AddField("e", e.ToString());

	WWW w = new WWW("http://telemetry.example/events/add_iktsua_event.php", form);

	yield return w;
	if (w.error != null) print(w.error);
}

public void Update ()
{

if(sense)
{
	yak_buddy = FindClosestHerdMember();
	threat=FindClosestThreat();
}
	
	sense = !sense;
	
	// If the closest yak is alerted and lies within sight_range in squared distance, this yak
	// switches to state 7, unless it is charging, dying, fleeing or dead.
	if(yak_buddy is GameObject && ((GameObject)yak_buddy).GetComponent<yak_ai_script>().alerted == true&& ((transform.position - ((GameObject)yak_buddy).transform.position).sqrMagnitude< sight_range && state != 2 && state!=3 && state!=4 && state != 6))
	{
	     state = 7;
	     alerted = true;
	}
	
    threat = FindClosestThreat();
	// With no Player-tagged object, the rest of Update is skipped, including the dying and dead
	// states.
	if (threat == null) return;
	
	var sqrDistToThreat = (threat.transform.position - transform.position).sqrMagnitude;

	
// The block applies only while the threat is within a squared distance of 12500 (about 112 units);
// past that, the else branch resets a living yak to idle.
if(sqrDistToThreat< 12500)
{
	if(state==0 || state==1)
	{
		ram_speed = .5f;
		idle_walk_timer -= Time.deltaTime;
		if(idle_walk_timer<=0)
		{
			idle_walk_timer = 10f + UnityEngine.Random.Range(0,10f);
			if(state == 0)
				state = 1;
			else state = 0;
		}
		// Spotting the threat overrides the idle/walk swap; at scale 1 the limit is (200+150)*1 =
		// 350.
		if(sqrDistToThreat<= (sight_range +random_range)*scale)
			state = 5;
		if(state == 0)
		{
			animation.CrossFade("idle");
			// The idle sound plays once each time the yak enters state 0 or 1; the else branch
			// below rearms it.
			if(!idle_sound_played)
			{
			idle_sound_played=true;
			audio.Stop();
			audio.PlayOneShot(idle_sound);
			}
		}
		else if(state == 1)
		{
			animation.CrossFade("walk");
			transform.Translate (Vector3.forward*scale*1.8f* Time.deltaTime);
		}
	}
	else idle_sound_played=false;

	if(state==7)
	{   
	    alerted = true;
		animation.CrossFade("run");
		// The yak briefly turns to face the herd mate to read the wanted yaw, then restores its
		// rotation. After this, goalRot holds the wanted yaw and curRot holds the present yaw.
		var oldRotation = transform.rotation;
		if(yak_buddy is GameObject) transform.forward = ((GameObject)yak_buddy).transform.forward;
		var goalRot = transform.rotation.eulerAngles.y;
		transform.rotation = oldRotation;
		var curRot = transform.rotation.eulerAngles.y;
		// angle_rotate with a step of 180 returns goalRot, so the wrapped difference from curRot
		// is the signed heading error; within 45 degrees the yak speeds up, otherwise it slows.
		if(Mathf.Abs(cycle(cycle(angle_rotate(curRot, goalRot, 180), -180, 180)- cycle( curRot, -180, 180), -180, 180))< 45) ram_speed+= Time.deltaTime;
		else ram_speed-= .01f;
		if(ram_speed<scale*.8f)
			ram_speed = scale*.8f;
		else if(ram_speed> scale*2.2f)
			ram_speed = scale*2.2f;
		// Turn rate falls as speed rises: at scale 1 and ram_speed 0.8 it is 50*1.4 = 70 degrees
		// per second, and at the speed cap it is zero.
		transform.rotation= Quaternion.Euler(0, angle_rotate(curRot, goalRot, 50*(scale*2.2f-ram_speed)* Time.deltaTime), 0);
		if(!drift)
		transform.Translate (Vector3.forward*Time.deltaTime*8f*ram_speed);
		else
		transform.Translate(Vector3.forward*Time.deltaTime*8f*ram_speed*.65f);
	}
	
	if(state ==5)
	{
	    if(!alert_sound_played)
		{
		alert_sound_played = true;
		audio.Stop();
		audio.PlayOneShot(alert_sound);
		}
		animation.CrossFade("alert");
		// The checks run in order: between charge and avoid range the yak flees, inside charge
		// range it charges only a Player, beyond sight it idles, and a close non-Player threat
		// also makes it flee; between avoid and sight range it stays alert.
		if(sqrDistToThreat<scale*(random_range+avoid_range) && sqrDistToThreat> scale*(charge_range+random_range))
			state = 4;
		else if(sqrDistToThreat<=scale*(charge_range+random_range) && threat.tag == "Player")
			state= 2;
		else if(sqrDistToThreat>=scale*(random_range+sight_range))
			state=0;
		else if(sqrDistToThreat<scale*(random_range+avoid_range))
			state = 4;
	}
	else alert_sound_played=false;
	if(state==2)
	{
	if(! audio.isPlaying)
	{
	audio.clip = run_sound;
	audio.Play();
	}
		// When a wolf or dog is the nearest threat, the yak goes back to alert instead of
		// charging.
		if(threat.tag != "Player")
			 state=5;
		else
		{
			animation.CrossFade("run");
			// Dropping to walking still leaves the rest of this frame steering and moving.
			if (sqrDistToThreat>= scale*(sight_range +random_range))
			  state = 1;
		var oldRotation = transform.rotation;
		transform.LookAt(threat.transform.position);
		var goalRot = transform.rotation.eulerAngles.y;
		transform.rotation = oldRotation;
		var curRot = transform.rotation.eulerAngles.y;
		 // Speed changes by a fixed 0.01 per frame here, instead of by deltaTime as in states 7
		 // and 4.
		 if(Mathf.Abs(cycle(cycle(angle_rotate(curRot, goalRot, 180), -180, 180)- cycle( curRot, -180, 180), -180, 180))< 45) ram_speed+= .01f;
		else ram_speed-= .01f;
		if(ram_speed<scale*.8f)
			ram_speed = scale*.8f;
		else if(ram_speed> scale*2.2f)
			ram_speed = scale*2.2f;
		transform.rotation= Quaternion.Euler(0, angle_rotate(curRot, goalRot, 50*(scale*2.2f-ram_speed)* Time.deltaTime), 0);
		if(!drift)
		transform.Translate (Vector3.forward*Time.deltaTime*6f*ram_speed);
		else
		transform.Translate(Vector3.forward*Time.deltaTime*6f*ram_speed*.65f);
		}
	}
	else if(state==4)
	{
		//Turn away from threat and run away
		animation.CrossFade("run");
		// LookAt faces the threat, then subtracting 180 from the yaw makes goalRot point directly
		// away.
		var oldRotation = transform.rotation;
		transform.LookAt(threat.transform.position);
		var awayAngle = transform.rotation.eulerAngles.y - 180;
		Vector3 turnedAngles = transform.rotation.eulerAngles;
		turnedAngles.y = awayAngle;
		transform.rotation = Quaternion.Euler(turnedAngles);
		var goalRot = transform.rotation.eulerAngles.y;
		transform.rotation = oldRotation;
		var curRot = transform.rotation.eulerAngles.y;
		// Speed only rises while the heading is within 45 degrees of away, and setting alerted
		// then can pull herd mates into state 7.
		if(Mathf.Abs(cycle(cycle(angle_rotate(curRot, goalRot, 180), -180, 180)- cycle( curRot, -180, 180), -180, 180))< 45)
		 { ram_speed+= Time.deltaTime; alerted = true;}
		if(ram_speed<scale*.8f)
			ram_speed = scale*.8f;
		else if(ram_speed> scale*2.2f)
			ram_speed = scale*2.2f;
		transform.rotation= Quaternion.Euler(0, angle_rotate(curRot, goalRot, 50*(scale*2.2f-ram_speed)* Time.deltaTime), 0);
		if(!drift)
		transform.Translate (Vector3.forward*Time.deltaTime*6f*ram_speed);
		else
		transform.Translate(Vector3.forward*Time.deltaTime*6f*ram_speed*.65f);
		if(sqrDistToThreat>= scale*(sight_range +random_range))
		{
			state = 1;
			alerted = false;
		}
		else if(sqrDistToThreat<=scale*(random_range+charge_range) && threat.tag == "Player")
			state= 2;
		
	}
}
else if (!(state == 6 || state == 3))
{
	// A far threat calms a living yak; dying and dead yaks carry on below.
	state = 0;
	alerted = false;
	animation.CrossFade("idle");
}

if (state == 3)
{
	var oldRotation = transform.rotation;
	transform.LookAt(threat.transform.position);
	var goalRotx = transform.rotation.eulerAngles.y;
	transform.rotation = oldRotation;
	var curRotx = transform.rotation.eulerAngles.y;
	// The death charge steers at the threat with a wider 65-degree window, a 105 turn factor and a
	// 2.5*scale cap.
	if(Mathf.Abs(cycle(cycle(angle_rotate(curRotx, goalRotx, 180), -180, 180)- cycle( curRotx, -180, 180), -180, 180))< 65) ram_speed+= .01f;
	else ram_speed-= .01f;
	if(ram_speed<scale*.8f)
		ram_speed = scale*.8f;
	else if(ram_speed> scale*2.5f)
		ram_speed = scale*2.5f;
	transform.rotation= Quaternion.Euler(0, angle_rotate(curRotx, goalRotx, 105*(scale*2.5f-ram_speed)* Time.deltaTime), 0);
	if(!drift)
	transform.Translate (Vector3.forward*Time.deltaTime*6f*ram_speed);
	else
	transform.Translate(Vector3.forward*Time.deltaTime*6f*ram_speed*.65f);
	// Counting down from 3 s, the yak runs until 1 s, plays the die animation and a single die
	// sound, and at 0.1 s (about 2.9 s after the hit) drops its loot and becomes dead.
	death_charge_time-=Time.deltaTime;
	if(!audio.isPlaying && !die_sound_played)
	{
	audio.clip = run_sound;
	audio.Play();
	}
	if(death_charge_time>1f)
	animation.CrossFade("run");
	else if(death_charge_time <= 1f)
	{
		animation.CrossFade("die");
		if(die_sound_played == false)
		{
		audio.Stop();
		audio.PlayOneShot(die_sound);
		die_sound_played = true;
		}
	}
	if(death_charge_time<=.1f)
	{
		state = 6;
		// The if covers only the next Instantiate, so yaks with a scale above 1 drop two meat and
		// every yak drops one skin.
		if(scale>1)
		Instantiate (meat, transform.position+ new Vector3(0, 5,0), Quaternion.identity);
		Instantiate (meat, transform.position + new Vector3(0,5,0), Quaternion.identity);
		Instantiate (skin, transform.position + new Vector3(0,5,0), Quaternion.identity);
	}
}
else if(state == 6)
{
	// This runs every frame while dead: it removes physics, makes the collider a trigger, and
	// retags the body and the stuck spear so they no longer match the yak or spear tags.
	Destroy(rigidbody);
	gameObject.collider.isTrigger = true;
	gameObject.tag = "none";
	stuck_spear.tag = "spear2";
}


}
// Custom modulo operator to remap the range of values to the given minimum and maximum
// f(val, min, max) maps val to a number greater than min, and smaller than max
public float cycle(float val, float min, float max) {
	float altered_max = Mathf.Round(max-min);
	float altered_val = (val-min) % altered_max;
	// C# % keeps the sign of the dividend, so negative remainders are shifted up; for example,
	// cycle(-200,-180,180) gives -20+360 = 340, so the result is 160.
	if (altered_val < 0) altered_val += altered_max;
	return(altered_val + min);
}
/// <summary>
/// Moves angle toward target by at most speed degrees along the shorter way, so (10, 100, 30) gives
/// 40; once within speed it returns target, and results are not wrapped.
/// </summary>
public float angle_rotate(float angle, float target, float speed)
{
	if(cycle(target-angle, -180, 180)<-speed) return(angle-speed);
	else if(cycle(target-angle, -180, 180)>speed) return(angle+speed);
	else return target;
}
public void OnCollisionEnter (Collision other)
{
	// A spear hit on a living yak sets state 3, logs event 11, and leaves a copy of spear_parent
	// at the spear's pose as a child of the yak.
	if(other.gameObject.tag=="spear" && state!=6)
	{
		state=3;
		StartCoroutine(sendEventID(11));
		stuck_spear = (Transform)Instantiate(spear_parent, other.gameObject.transform.position, other.gameObject.transform.rotation);
		stuck_spear.parent = transform;
		Destroy(other.gameObject);
	}
	
	if(other.gameObject.tag=="Player" && state !=6)
	{
		// A living yak that touches the Player places a rag_prefab copy at the player's pose and
		// destroys the Player-tagged object.
		Instantiate(rag_prefab,other.gameObject.transform.position ,other.gameObject.transform.rotation); 
	//destroy the player 
		Destroy(GameObject.FindGameObjectWithTag("Player"));
	}
}

public void die ()
{
		// Sets the load flag and loads the scene for the stored room number 0 to 3; any other
		// value loads nothing.
		PlayerPrefs.SetInt("load", 1);
		if(PlayerPrefs.GetInt("room") ==0)
		Application.LoadLevel ("Town");
		else if(PlayerPrefs.GetInt("room")==1)
		Application.LoadLevel ("test_scene");
		else if(PlayerPrefs.GetInt("room") == 2)
		Application.LoadLevel ("bear_fight");
		else if(PlayerPrefs.GetInt("room") == 3)
		Application.LoadLevel ("wooly_fight");
}
public void OnTriggerEnter (Collider other)
{
	if(other.gameObject.tag == "drift")
		drift = true;
}
public void OnTriggerExit (Collider other)
{
	if(other.gameObject.tag == "drift")
		drift = false;
}

/// <summary>
/// Finds the nearest other yak by squared distance and returns a boxed false when there is none.
/// </summary>
public object FindClosestHerdMember () {
	// Find all game objects with tag yak
	float minDist = Mathf.Infinity;

	Vector3 toBuddy;
	GameObject closest = null;
	float buddyDist;
	foreach (GameObject yak in GameObject.FindGameObjectsWithTag ("yak")) {
		if(yak == this.gameObject)
			continue;
		    toBuddy = yak.transform.position - transform.position;
		    buddyDist = toBuddy.sqrMagnitude;
		    
		if (buddyDist < minDist) {
			closest = yak;
			minDist = buddyDist;
		}
	}
	return (closest)?(object)closest:false;
}

public GameObject FindClosestThreat () {
	float minDist = Mathf.Infinity;
	float threatDist;
	GameObject closest=null;
	GameObject mainCharacter = GameObject.FindGameObjectWithTag ("Player");
	if (mainCharacter == null) return null;
	Vector3 curThreat = mainCharacter.transform.position - transform.position;
	distance_to_guy = curThreat.sqrMagnitude;
	// A Player farther than a squared distance of 5000 is returned at once; otherwise the nearest
	// wolf or dog wins unless the Player is closer.
	if (distance_to_guy>5000){
		return mainCharacter;
	}
	GameObject[] wolves;
	GameObject[] dogs;
    wolves = GameObject.FindGameObjectsWithTag("wolf");
	dogs = GameObject.FindGameObjectsWithTag("dog");
	 foreach (GameObject candidate in Enumerable.Concat(wolves, dogs)) {
		    curThreat = candidate.transform.position - transform.position;
		    threatDist = curThreat.sqrMagnitude;
		    
		if (threatDist < minDist) {
			closest = candidate;
			minDist = threatDist;
		}
	}
	return (distance_to_guy < minDist)?mainCharacter:closest;
}
}
