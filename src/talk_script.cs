/*
 * Casts a ray from the main camera through the mouse cursor each frame. A hit within 16 units on
 * an object tagged "talkable" sets can_talk and copies that object's i_say into the static
 * text_in_box. While simple_movement_script.can_move holds, a left click spawns textbox_prefab and
 * OnGUI draws talkTex at the centre of the screen.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class talk_script : MonoBehaviour
{
	public bool can_talk;

	public Transform textbox_prefab;

	public Texture talkTex;

	[NonSerialized]
	public static string text_in_box = "TEST";

	public virtual void Update()
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hitInfo = default(RaycastHit);
		if (Physics.Raycast(ray, out hitInfo, 16f))
		{
			if (hitInfo.collider.gameObject.tag == "talkable")
			{
				can_talk = true;
				text_in_box = ((what_do_i_have_to_say)hitInfo.collider.gameObject.GetComponent(typeof(what_do_i_have_to_say))).i_say;
				if (GameObject.Find("Oldman") == hitInfo.collider.gameObject)
				{
					village_control.talked_to_chief = 1;
				}
			}
			else
			{
				can_talk = false;
			}
		}
		else
		{
			can_talk = false;
		}
		if (Input.GetMouseButtonDown(0) && can_talk && simple_movement_script.can_move)
		{
			UnityEngine.Object.Instantiate(textbox_prefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
		}
	}

	public virtual void OnGUI()
	{
		if (can_talk && simple_movement_script.can_move)
		{
			// The icon is a square one tenth of the screen width, and both offsets use width/20,
			// so on an 800x600 screen it spans x 360 to 440 and y 260 to 340.
			GUI.DrawTexture(new Rect(Screen.width / 2 - Screen.width / 20, Screen.height / 2 - Screen.width / 20, Screen.width / 10, Screen.width / 10), talkTex, ScaleMode.StretchToFill, true, 10f);
		}
	}

	public virtual void Main()
	{
	}
}
