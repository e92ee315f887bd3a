/*
 * Shows a full-screen splash texture; once it has been alive over 10 seconds, a click anywhere or
 * any key press destroys its object.
 */
using UnityEngine;

[System.Serializable]
public class alert : MonoBehaviour
{
    public Texture splash_texture;
    public float time_alive;
    public virtual void Update()
    {
        time_alive = time_alive + Time.deltaTime;
    }
    public virtual void OnGUI()
    {
        if (time_alive>10)
            if (GUI.Button(new Rect(0,0,Screen.width,Screen.height)," ",GUIStyle.none) || Input.anyKeyDown)
                Destroy(gameObject);
        GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),splash_texture);
    }
}
