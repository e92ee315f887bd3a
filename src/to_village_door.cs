/*
 * Sends the player back to Town when a Player-tagged collider enters the trigger, but only in
 * lifestage 3. Room 0, the spawn position and the backpack's skins and meat are written to
 * PlayerPrefs before the load.
 */
using UnityEngine;

public class to_village_door : MonoBehaviour {

    public virtual void OnTriggerEnter(Collider thing)
    {
        if (thing.gameObject.tag == "Player" && PlayerPrefs.GetInt("lifestage") == 3)
        {
            PlayerPrefs.SetInt("load", 1);
            PlayerPrefs.SetInt("room", 0);
            PlayerPrefs.SetInt("x", -95);
            PlayerPrefs.SetInt("y", 5);
            PlayerPrefs.SetInt("z", 2994);
            PlayerPrefs.SetInt("coats", (int)backpack.skins);
            PlayerPrefs.SetInt("meat", (int)backpack.meat);
            Application.LoadLevel("Town");
        }
    }
}
