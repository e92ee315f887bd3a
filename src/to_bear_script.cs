/*
 * When a Player-tagged collider enters the trigger, stores room 2, a spawn position and the
 * backpack's skins and meat in PlayerPrefs, then loads bear_fight.
 */
using UnityEngine;

public class to_bear_script : MonoBehaviour {

    public virtual void OnTriggerEnter(Collider thing)
    {
        float h = 87.349f;
        float z = 303.9f;
        

        if (thing.gameObject.tag == "Player")
        {
            PlayerPrefs.SetInt("load", 1);
            PlayerPrefs.SetInt("room", 2);
            PlayerPrefs.SetInt("x", 192);
            // The casts truncate, so y is saved as 87 and z as 303.
            PlayerPrefs.SetInt("y", (int)h);
            PlayerPrefs.SetInt("z", (int)z);
            PlayerPrefs.SetInt("coats", (int)backpack.skins);
            PlayerPrefs.SetInt("meat", (int)backpack.meat);
            Application.LoadLevel("bear_fight");
        }
	}
}
