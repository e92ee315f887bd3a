/*
 * Each frame holds the backpack's cold factor at 0.25 and counts wait_time down. The movement
 * tutorial image covers the screen until that reaches zero, unless tutorial is already set.
 */
using UnityEngine;

public class village_control : MonoBehaviour {

    [System.NonSerialized]
    static public int talked_to_chief = 0;

    public Texture tut_move;

    public float wait_time = 10.0f;

    public virtual void Start ()
    {
	
	}
	
	public virtual void Update ()
    {
        backpack.cold_factor = 0.25f;
        wait_time -= Time.deltaTime;
	}

    public virtual void OnGUI()
    {
        if (PlayerPrefs.GetInt("tutorial") == 0 && (wait_time > 0))
        {
            GUI.depth = 0;
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), tut_move, ScaleMode.StretchToFill, true, 10.0f);
        }
        else
            PlayerPrefs.SetInt("tutorial", 1);
    }
}
