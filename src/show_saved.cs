/*
 * Every GUI pass draws saved_texture stretched over the whole screen.
 */
using UnityEngine;

public class show_saved : MonoBehaviour {

	public Texture2D saved_texture;

	public virtual void OnGUI()
	{
		GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), saved_texture, ScaleMode.StretchToFill, true, 10.0f);
	}
}
