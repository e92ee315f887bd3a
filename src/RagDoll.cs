/*
 * When a Player-tagged collider enters this trigger, the prefab spawns at its pose, the object
 * named Man is removed, and five seconds later the Town scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable()]
public class RagDoll : MonoBehaviour {

    public GameObject thePrefab;



    // Use this for initialization
    public void Start () {
        
    }
    
    // Update is called once per frame
    public void Update () {
        
    }
    
    public IEnumerator OnTriggerEnter (Collider thing) {
        
        if (thing.tag == "Player") 
        {

            Instantiate(thePrefab, thing.transform.position, thing.transform.rotation);
            Destroy(GameObject.Find ("Man"));
            // Unity runs this handler as a coroutine, so this wait delays the load without
            // freezing frames.
            yield return new WaitForSeconds(5);
            Application.LoadLevel("Town");
            
        }
        
    }
    
    public void Main () {}
    
}
