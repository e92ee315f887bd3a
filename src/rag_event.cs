/*
 * On start, posts the stored pid and the event number 8 as form fields to a remote event endpoint,
 * then prints the request error if there is one.
 */
using UnityEngine;
using System.Collections;

public class rag_event : MonoBehaviour {

    public virtual void Start ()
    {
        StartCoroutine(sendEventID(8));	
	}
	
	public virtual IEnumerator sendEventID(object e)
    {
        int pid = PlayerPrefs.GetInt("pid");
        WWWForm form = new WWWForm();
        form.AddField("p", pid);
        form.AddField("e", e.ToString());
        WWW w = new WWW("http://events.example/butler/add_iktsua_event.php", form);
        // Suspends the coroutine until the request finishes, so w.error is only read once a result
        // exists.
        yield return w;

        if (w.error != null)
            print(w.error);
    }
}
