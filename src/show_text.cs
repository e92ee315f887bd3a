/*
 * Dialogue overlay: while this object exists, player movement is switched off through the static
 * can_move flag and talk_script.text_in_box is drawn over a full-screen slide. A left click
 * destroys the object, and OnDestroy turns movement back on.
 */
using UnityEngine;

public class show_text : MonoBehaviour {

	public Texture slide;
	public GUIStyle style;

    public virtual void Start ()
    {
        simple_movement_script.can_move=false;
    }

	public virtual void OnDestroy()
	{
        simple_movement_script.can_move = true;
	}
	
	public virtual void OnGUI()
	{
		GUI.depth = 0;
		GUI.skin.label.wordWrap = true;
		GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), slide, ScaleMode.StretchToFill, true, 10.0f);
		GUI.Label(new Rect (Screen.width/20,Screen.height*4/5,Screen.width*2/3, Screen.height/3), talk_script.text_in_box, style);
	}

    public virtual void Update()
    {
        if (Input.GetMouseButtonDown(0))
            Destroy(gameObject);
    }
}
