/*
 * On start, posts event 5 and the stored player id to an events service. When an object tagged
 * Player enters the trigger, saves room 1, a fixed position and backpack counts to PlayerPrefs,
 * then loads test_scene.
 */
using UnityEngine;
using System.Collections;

/// Script used in all 3 Bear doors to send level and go back to the World.
/// point-to-door.cs is script attached the arrows.
[System.Serializable]
public class leave_bear_door : MonoBehaviour
{
    public leave_bear_door() { }
    public virtual void Start() { StartCoroutine(sendEventID(5)); }
    public virtual IEnumerator sendEventID(object e)
    {
        int pid = PlayerPrefs.GetInt("pid");
        WWWForm form2 = new WWWForm();
        form2.AddField("p", pid);
        form2.AddField("e", e.ToString());
        WWW w2 = (new WWW("http://events.example/game/add_event.php", form2));
        yield return w2;
        // A failed request is only printed, and the door still works.
        if (w2.error != null) { print(w2.error); }
    }
    public virtual void OnTriggerEnter(Collider thing)
    {
        if (thing.gameObject.tag == "Player")
        {
            // PlayerPrefs outlive the scene change below, so these values are written before
            // loading.
            PlayerPrefs.SetInt("load", 1);
            PlayerPrefs.SetInt("room", 1);
            PlayerPrefs.SetInt("x", 1520);
            PlayerPrefs.SetInt("y", 5);
            PlayerPrefs.SetInt("z", 340);
            PlayerPrefs.SetInt("coats", (int)backpack.skins);
            PlayerPrefs.SetInt("meat", (int)backpack.meat);
            Application.LoadLevel("test_scene");
        }
    }
}
