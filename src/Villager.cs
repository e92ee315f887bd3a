using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang.Runtime;
[Serializable]
public class Villager : MonoBehaviour
{


	public GameObject thePrefab;
	
	// Use this for initialization
	public void Start () {
	}
	
	// Update is called once per frame
	public void Update () {

	}
	
	public void OnTriggerEnter( Collider thing){
		// A spear hit swaps this villager for thePrefab at the same position and rotation.
		if(thing.tag == "spear"){
		Instantiate(thePrefab, transform.position, transform.rotation);
        
         Destroy(gameObject);
        }
	}
}
