/*
 * Draws a texture over the whole screen each frame. After more than 10 seconds, a click or key
 * press adds one to the saved "tutorial" count and removes the object.
 */
using System;
using UnityEngine;

[System.Serializable]
public class splash_screen_script : MonoBehaviour
{
    public Texture splash_texture;
    public float time_alive;
    public virtual void Start()
    {

    }

    public virtual void Update()
    {
        this.time_alive += Time.deltaTime;
    }

    public virtual void OnGUI()
    {
        if (this.time_alive > 10f)
        {
            // The borderless full-screen button turns a click anywhere into a dismissal.
            if (GUI.Button(new Rect(0, 0, Screen.width, Screen.height), " ", GUIStyle.none) || Input.anyKeyDown)
            {
                // A missing key reads as 0.
                PlayerPrefs.SetInt("tutorial", PlayerPrefs.GetInt("tutorial") + 1);
                UnityEngine.Object.Destroy(this.gameObject);


            }

        }
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), splash_texture);
    }
}
