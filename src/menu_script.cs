/*
 * Main menu. Start posts to a version endpoint and clears current when the reply is not "7", which
 * shows an update banner. It then requests a session id and stores the reply plus one as the pid
 * preference. OnGUI draws the background and three invisible buttons: New Game, Load Game and
 * Quit. Each button reports an event number through sendEventID, which tags the event with the
 * stored pid.
 */
using UnityEngine;
using System.Collections;

public class menu_script : MonoBehaviour {
	public Texture bg_texture;
	public Texture button_1_texture;
	public bool current = true;
	
	// Use this for initialization
	IEnumerator Start () {
				
		WWWForm form = new WWWForm();
	
		form.AddField( "myform_pass", "FORM_PASS_PLACEHOLDER" );
		
		WWW w = new WWW("http://studio.example/iktsua1/version.php", form);
		// The coroutine suspends here until the request completes.
		yield return w;
		if (w.error != null)
		{
			print(w.error);
		}
		else
		{
			// current changes only on a successful reply, so a failed request leaves it true and
			// hides the banner.
			if (w.text != "7") current = false;
			w.Dispose();
		}
		// The session request starts only after the version check has finished, whether or not it
		// succeeded.
		StartCoroutine(getSessionID());
		
	}
	
	public IEnumerator getSessionID () {
		WWWForm form = new WWWForm();
		form.AddField( "myform_pass", "FORM_PASS_PLACEHOLDER" );
		WWW w = new WWW("http://studio.example/butler/get_iktsua_id.php", form);
		yield return w;
		if (w.error != null)
		{
			print(w.error);
		}
		else
		{
			// int.Parse throws a FormatException if the reply is not integer text, and then no pid
			// is stored.
			int pid = int.Parse(w.text) + 1;
			PlayerPrefs.SetInt("pid", pid);
			w.Dispose();
		}
	}
	
	public IEnumerator sendEventID (object e) {
		// If no pid was ever stored, GetInt returns 0.
		int pid = PlayerPrefs.GetInt("pid");
		
		WWWForm form = new WWWForm();
		form.AddField( "p", pid );
		// e must be a boxed int; unboxing any other type throws an InvalidCastException.
		form.AddField( "e", (int)e );
		WWW w = new WWW("http://studio.example/butler/add_iktsua_event.php", form);
		yield return w;
		if (w.error != null)
		{
			print(w.error);
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		// The cursor is released every frame so the menu can be clicked.
		Screen.lockCursor = false;
	
	// load = False
		PlayerPrefs.GetInt("load", 0);
	// room = 0
		PlayerPrefs.GetInt("room", 0);
	// x = -655
		PlayerPrefs.GetInt("x", -655);
	// y = 17
		PlayerPrefs.GetInt("y", 17);
	// z = 44
		PlayerPrefs.GetInt("z", 44);
	// coats = 0
		PlayerPrefs.GetInt("coats", 0);
	// furs = 5
		PlayerPrefs.GetInt("furs", 5);
	// lifestage = 0
		PlayerPrefs.GetInt("lifestage", 0);
	// bosskill = 0
		PlayerPrefs.GetInt("bosskill", 0);
	// seed = 0
		PlayerPrefs.GetInt("seed", 0);
		
	}
	
	void OnGUI () {
	// Draw the background image
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), bg_texture, ScaleMode.StretchToFill, true, 10f);
		
		if (!current) {
			GUI.skin.button.fontSize = 20;
			if(GUI.Button(new Rect(0,0,Screen.width, Screen.height*0.1f), "You have an outdated build, it could be less awesome and/or buggier than the current version. Why dont you click here and update?")) {
				Application.OpenURL("http://studio.example/iktsua");
			}
		}
		
	// New Game
		if(GUI.Button (new Rect((Screen.width*0.18f),(Screen.height*0.215f), (Screen.width*0.091f), (Screen.height*0.1f)), " ", GUIStyle.none)) {
			StartCoroutine(sendEventID(1));
			PlayerPrefs.SetInt("load", 1);
			PlayerPrefs.SetInt("tutorial", 0);
			PlayerPrefs.SetInt("room", 0);
			PlayerPrefs.SetInt("x", -655);
			PlayerPrefs.SetInt("bosskill", 0);
			PlayerPrefs.SetInt("y", 17);
			PlayerPrefs.SetInt("z", 44);
			PlayerPrefs.SetInt("coats", 0);
			PlayerPrefs.SetInt("meat", 13);
			PlayerPrefs.SetInt("room", 0);
			PlayerPrefs.SetInt("lifestage", 0);
			// The int overload of Random.Range excludes its maximum, so the seed is in 1 to 999.
			PlayerPrefs.SetInt("seed", Mathf.RoundToInt(Random.Range(1, 1000)));
			Application.LoadLevel("Town");
		}
		
	// Load Game
		if(GUI.Button (new Rect((Screen.width*0.18f),(Screen.height*0.36f), (Screen.width*0.091f), (Screen.height*0.1f)), " ", GUIStyle.none)) {
		 	// Loading proceeds only when the stored x, y and z differ from this reference vector.
		 	// The room preference then picks the scene, and rooms outside 0 to 3 load nothing.
		 	if (new Vector3(0.0f, 0.2f, 100) != new Vector3(PlayerPrefs.GetInt("x"), PlayerPrefs.GetInt("y"), PlayerPrefs.GetInt("z"))) {
				StartCoroutine(sendEventID(6));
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
		}
		
	// Quit Game
		if(GUI.Button (new Rect((Screen.width*0.18f),(Screen.height*0.5f), (Screen.width*0.091f), (Screen.height*0.1f))," ", GUIStyle.none)) {
			StartCoroutine(sendEventID(7));
			Application.Quit();
		}
		
		// Escape quits independently of the Quit button and sends no event.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			Application.Quit();
		}
	}
}
