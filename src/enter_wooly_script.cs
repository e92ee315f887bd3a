/*
 * Loads the wooly_fight scene when an object tagged Player enters this trigger, but only while the
 * PlayerPrefs lifestage is 2 or 3.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class enter_wooly_script : MonoBehaviour
{
    public virtual void Start()
    {
    }

    public virtual void Update()
    {
    }

    public virtual void OnTriggerEnter(Collider thing)
    {
        // Logs lifestage for every object that enters, whatever its tag.
        Debug.Log(PlayerPrefs.GetInt("lifestage"));
        if (thing.gameObject.tag == "Player")
            if (PlayerPrefs.GetInt("lifestage") == 2 || PlayerPrefs.GetInt("lifestage") == 3)
                Application.LoadLevel("wooly_fight");
    }

    public virtual void Main()
    {
    }

    public enter_wooly_script()
    {
    }
}
