/*
 * When a Player-tagged collider enters the trigger, saves room 3, a spawn point and the backpack's
 * skins and meat to PlayerPrefs, then loads wooly_fight.
 */
using UnityEngine;

public class to_wooly_door : MonoBehaviour 
{
    public virtual void OnTriggerEnter(Collider thing)
    {
        float x = -7.290f;
        float y = 1.861f;

        if (thing.gameObject.tag == "Player")
        {
            PlayerPrefs.SetInt("load", 1);
            PlayerPrefs.SetInt("room", 3);
            // The casts truncate toward zero, so x is stored as -7 and y as 1.
            PlayerPrefs.SetInt("x", (int)x);
            PlayerPrefs.SetInt("y", (int)y);
            PlayerPrefs.SetInt("z", 25);
            PlayerPrefs.SetInt("coats", (int)backpack.skins);
            PlayerPrefs.SetInt("meat", (int)backpack.meat);
            Application.LoadLevel("wooly_fight");
        }
    }
}
