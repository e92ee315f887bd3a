/*
 * Handles the player's input and pickups each frame. Movement keys drain stamina, play footsteps
 * and, while backpack.on is set, add warmth. Holding the left button charges range; a release past
 * stab_range starts a short wind-up that ends by spawning a spear. Static flags such as spear are
 * shared with spear_invis_script, and inventory values live in backpack's static fields. Position,
 * coats and meat are kept in PlayerPrefs, and touching a fire saves them and restores warmth.
 */
using UnityEngine;

[System.Serializable]
public class simple_movement_script : MonoBehaviour
{
	public GameObject spear_prefab;
	public GameObject saved_prefab;
	private float warmth_regen = 2.5f;
	public float stab_range = 5f;
	public float throw_range = 100f;
	public float throw_timer;
	/// <summary>
	/// Charge of the current throw; it grows while the button is held and is zeroed whenever no
	/// spear is held.
	/// </summary>
	public static float range;
	/// <summary>
	/// Static so other scripts read them directly; Start resets them because static values carry
	/// over between scene loads.
	/// </summary>
	public static bool spear = true, can_move = true, throwing, throwing_now;
	public static AudioClip step_snd;
	public int step;
	public AudioClip pickUpSound; 
	public AudioClip berryPickUpSound; 
	public static bool fire_shown;
	public Texture tut_fire;
	
	void Start ()
	{
		Screen.lockCursor = true;
		if (PlayerPrefs.GetInt("load") == 1)
		{
			// Restores the saved position raised 2 units, then clears the flag so the position is
			// restored only once per load request.
			transform.position = new Vector3(PlayerPrefs.GetInt("x"), PlayerPrefs.GetInt("y") + 2, PlayerPrefs.GetInt("z"));
			PlayerPrefs.SetInt("load", 0);
		} 
		step = 0;
		spear = true;
		range = 0;
		throwing = false;
		can_move = true;
		throwing_now = false;
		throw_timer = 0;
		// Saves the starting position at once, cut to integers.
		savegame ();
	}

	public virtual void savegame()
	{
		PlayerPrefs.SetInt("x", (int) transform.position.x);
		PlayerPrefs.SetInt("y", (int) transform.position.y);
		PlayerPrefs.SetInt("z", (int) transform.position.z);
	}
	void Update ()
	{
		// Runs on the first frame only: it copies the saved coats and meat into backpack, adding 2
		// extra meat.
		if (step == 0)
		{
			backpack.skins = PlayerPrefs.GetInt("coats");
			backpack.meat = PlayerPrefs.GetInt("meat") + 2;
			backpack.on = true;
			step = 1;
		}
		
		
		Screen.showCursor = true;
		if (backpack.on == true) Screen.lockCursor = true; 
		else Screen.lockCursor = false;
		Screen.showCursor = true;
		
		if (Input.GetKeyDown(KeyCode.Escape)) Application.LoadLevel("menu");
		
		if (spear == false) range = 0;
		// While moving with backpack.on, warmth rises at warmth_regen per second plus a term
		// scaled by backpack.skins / 50.
		if (backpack.on == true) if (Input.GetKey("a") || Input.GetKey("s") || Input.GetKey("d") || Input.GetKey("w")) if (backpack.on == true) backpack.warmth += warmth_regen * Time.deltaTime + 2 * Time.deltaTime * (backpack.skins / 50);

		if (Input.GetKey("a") || Input.GetKey("s") || Input.GetKey("d") || Input.GetKey("w"))
		{
			backpack.stamina -= 0.5f * Time.deltaTime;	
		 	// The footstep clip restarts only when nothing is playing, so steps repeat without
		 	// overlapping; releasing all keys stops it.
		 	if (!audio.isPlaying)
		    {
				audio.clip = step_snd;
				audio.Play();
			  }
			} else audio.Stop();

		if (Input.GetMouseButton(0) && backpack.on == false)
		{
			if (throwing == false && throwing_now == false && can_move == true)	throwing = true;
			// Charge grows 10 per second, so passing stab_range 5 takes about 0.5 s and reaching
			// throw_range 100 takes about 10 s.
			if (!(range >= throw_range)) range += Time.deltaTime * 10;
		}
		// The else belongs to the inner if, so it runs only on a release while throwing. A charge
		// past stab_range freezes movement for a 0.39 s wind-up; anything shorter cancels the
		// throw and resets range.
		if (Input.GetMouseButtonUp(0) && throwing) if (range > stab_range && backpack.on == false)
		{
			can_move = false;
			throw_timer = 0.39f;
			throwing_now = true;
		} else
		{
			can_move = true;
			throwing = false;
			range = 0;
		}
		
		if (throw_timer > 0) throw_timer -= Time.deltaTime;
		
		// The spear is spawned once the wind-up timer has gone below zero, and clearing
		// throwing_now makes that happen once per throw.
		if (throw_timer < 0 && throwing_now)
		{
			throwing_now = false;
			throwing = false;
			spear = false;
			can_move = true;
			// Spawned 1 unit above the player, with collisions against the player's own collider
			// ignored. spear stays false until a spear2 object is touched.
			GameObject spear_thrown = Instantiate(spear_prefab, transform.position + new Vector3(0, 1, 0), Quaternion.identity) as GameObject;
			if (spear_thrown) Physics.IgnoreCollision(spear_thrown.collider, collider); 
		}
	}
	
	void OnTriggerStay(Collider other) {
		// spear2 is the tag the seal gives the spear left in its body, so touching it gives the
		// spear back.
		if (other.gameObject.tag == "spear2") {
            Destroy(other.gameObject);
			spear = true;
         }
         // Standing in a fire keeps warmth at its maximum and restores 4.5 stamina per second.
         if (other.gameObject.tag == "fire") {
			backpack.warmth = backpack.max_warmth;
			backpack.stamina += 4.5f * Time.deltaTime;
			
			// The fire hint appears once per session through the static fire_shown, and only when
			// no other tut-tagged object exists.
			if (GameObject.FindGameObjectsWithTag("tut").Length == 0 && !fire_shown)
			{
				var hint = new GameObject();
				fire_shown = true;
				var hint_alert = hint.AddComponent("alert");
				hint.transform.tag = "tut";
				((alert) hint_alert.GetComponent("alert")).splash_texture = tut_fire;
			}
		}
	}
	
	void OnTriggerEnter (Collider other){
		// Entering a fire saves the position 3 units higher, along with coats, meat and room, and
		// spawns the saved_prefab marker.
		if (other.gameObject.tag == "fire") {
			PlayerPrefs.SetInt("x", (int) transform.position.x);
			PlayerPrefs.SetInt("y", (int) (transform.position.y + 3));
			PlayerPrefs.SetInt("z", (int) transform.position.z);
			PlayerPrefs.SetInt("coats", (int) backpack.skins);
			PlayerPrefs.SetInt("meat", (int) backpack.meat);
			PlayerPrefs.SetInt("room", 1);
			Instantiate(saved_prefab, transform.position, Quaternion.identity);
        }
        
        // With backpack.on, pickups have no limit; otherwise meat and skins are capped at 4
        // through meat2 and skins2, while berries are never capped.
        if (backpack.on) {
			if (other.gameObject.tag == "meat") { 
				backpack.meat += 1;
	            AudioSource.PlayClipAtPoint(pickUpSound, transform.position);
	            Destroy(other.gameObject);
			} else if (other.gameObject.tag == "berry") {
				backpack.meat += 1;
				AudioSource.PlayClipAtPoint(berryPickUpSound, transform.position);
				Destroy(other.gameObject);
			} else if (other.gameObject.tag == "skin") {
				backpack.skins += 1;
				AudioSource.PlayClipAtPoint(pickUpSound, transform.position);
				Destroy(other.gameObject);
			}
		} else {
			if (other.gameObject.tag == "meat" && backpack.meat2 < 4) { 
				backpack.meat2++;
				backpack.meat += 1;
				AudioSource.PlayClipAtPoint(pickUpSound, transform.position);
				Destroy(other.gameObject);
			} else if (other.gameObject.tag == "berry") {
				backpack.meat += 1;
				AudioSource.PlayClipAtPoint(berryPickUpSound, transform.position);
				Destroy(other.gameObject);
			} else if (other.gameObject.tag == "skin" && backpack.skins2 < 4) {
				backpack.skins2++;
				backpack.skins += 1;
				AudioSource.PlayClipAtPoint(pickUpSound, transform.position);
				Destroy(other.gameObject);
			}
		}
	}
}
