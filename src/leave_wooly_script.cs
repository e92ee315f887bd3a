/*
 * Reports event 9 when the scene starts. When the player enters this trigger, it saves a return
 * position and the backpack's skin and meat counts to PlayerPrefs, then loads test_scene.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class leave_wooly_script : MonoBehaviour
{
    public virtual void Start()
    {
        StartCoroutine_Auto(sendEventID(9));
    }

    public virtual IEnumerator sendEventID(object e)
    {
        int pid=PlayerPrefs.GetInt("pid");
        WWWForm form2=new WWWForm();
        form2.AddField("p",pid);
        UnityRuntimeServices.Invoke(form2, "AddField", new object[] {"e", e}, typeof(MonoBehaviour));
        WWW w2=new WWW("http://events.example/butler/add_iktsua_event.php", form2);
        yield return w2;
        if(w2.error!=null)
            print(w2.error);
    }

    public virtual void OnTriggerEnter(Collider thing)
    {
        if (thing.gameObject.tag == "Player")
        {
            // load = 1 and room = 1 are the keys MooseBoss.die reads, and room 1 leads to
            // test_scene there as well.
            PlayerPrefs.SetInt("load", 1);
            PlayerPrefs.SetInt("room", 1);
            PlayerPrefs.SetInt("x", 2500);
            PlayerPrefs.SetInt("y", 5);
            PlayerPrefs.SetInt("z", 3431);
            // backpack.skins is stored under the key coats; both counts are cast to int.
            PlayerPrefs.SetInt("coats", (int)backpack.skins);
            PlayerPrefs.SetInt("meat", (int)backpack.meat);
            Application.LoadLevel("test_scene");
        }
    }

    public virtual void Main()
    {
    }

    public leave_wooly_script()
    {
    }
}
