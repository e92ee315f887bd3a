/*
 * One counter drives a death sequence: after time_to_wait seconds a full-screen slide with a
 * freezing message is drawn, and after twice that the scene stored as room is reloaded with the
 * load flag set. With the default of 5, the slide appears at 5 s and the reload at 10 s.
 */
using UnityEngine;

public class show_slide_after_timer : MonoBehaviour {

    private float timer;
    public float time_to_wait = 5.0f;

	public Texture slide;
	public GUIStyle style;
	
	public virtual void Start () {
        timer = 0;
	}
	
	public virtual void Update ()
    {
        timer += Time.deltaTime;
        if (timer > 2 * time_to_wait)
            die();	
	}

    public virtual void die()
    {
        PlayerPrefs.SetInt("load", 1);

		// Rooms 0 to 3 map to scenes; any other value loads nothing.
		if(PlayerPrefs.GetInt("room") == 0)
            Application.LoadLevel("Town");
        else if(PlayerPrefs.GetInt("room") == 1)
           Application.LoadLevel("test_scene");
		else if(PlayerPrefs.GetInt("room") == 2)
           Application.LoadLevel("bear_fight");
		else if(PlayerPrefs.GetInt("room") == 3)
           Application.LoadLevel("wooly_fight");
	}
	
	public virtual void OnGUI()
	{
        if (timer > time_to_wait)
		{
			GUI.depth = 0;
			GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), slide, ScaleMode.StretchToFill, true, 10.0f);
			GUI.Label(new Rect (0,Screen.height*3/5,Screen.width, Screen.height/5), "You Froze to Death", style);

		}
	}
}
