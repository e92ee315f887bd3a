/*
 * On start, sends the stored pid and the event number 4 as a form post to a remote event endpoint,
 * and prints any error once the request completes.
 */
using UnityEngine;
using System.Collections;

public class send_field_event : MonoBehaviour {

	// Use this for initialization
	 public virtual void Start() {
        StartCoroutine(sendEventID(4));
    }
	
    public virtual IEnumerator sendEventID(object e)
    {
        int pid = PlayerPrefs.GetInt("pid");
        WWWForm form = new WWWForm();
        form.AddField("p", pid);
        form.AddField("e", e.ToString());
        WWW w = new WWW("http://events.example/butler/add_iktsua_event.php", form);
        yield return w;

        if (w.error != null)
            print(w.error);
    }
}
