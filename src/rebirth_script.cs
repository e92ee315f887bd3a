/*
 * Returns the player to Town for a new life, either when the Jer button is pressed or when the
 * countdown in myTimer reaches zero; both paths first write the same spawn state to PlayerPrefs.
 */
using UnityEngine;

public class rebirth_script : MonoBehaviour {

    public float myTimer = 5.0f;

    public virtual void Update()
    {
        float h = 0.2f;

        if (Input.GetButtonDown("Jer"))
        {

            PlayerPrefs.SetInt("load", 1);
            PlayerPrefs.SetInt("x", 0);
            // h is 0.2, which the int cast truncates to 0, so y is saved as 0.
            PlayerPrefs.SetInt("y", (int)h);
            PlayerPrefs.SetInt("z", 100);
            PlayerPrefs.SetInt("room", 0);
            PlayerPrefs.SetInt("lifestage", 1);
            Application.LoadLevel("Town");
            
        }
        // Counts down by frame time, so with the default of 5 the reload happens about five
        // seconds after the scene starts.
        if (myTimer > 0)
            myTimer -= Time.deltaTime;
        
        if (myTimer <= 0)
        {
            PlayerPrefs.SetInt("load", 1);
            PlayerPrefs.SetInt("x", 0);
            PlayerPrefs.SetInt("y", (int)h);
            PlayerPrefs.SetInt("z", 100);
            PlayerPrefs.SetInt("room", 0);
            PlayerPrefs.SetInt("lifestage", 1);
            Application.LoadLevel("Town");
        }
    }
}
