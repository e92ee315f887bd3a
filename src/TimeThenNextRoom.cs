/*
 * Loads the Menu scene once the myTimer countdown reaches zero or the Jer button is pressed.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang.Runtime;
[Serializable]
public class TimeThenNextRoom : MonoBehaviour{
		public float myTimer = 5f;
		public void Update()
		{	
			if(Input.GetButtonDown("Jer"))
			Application.LoadLevel ("Menu");
		
			if(!(myTimer <= 0))
			myTimer -= Time.deltaTime;
			if(myTimer<=0)
			Application.LoadLevel ("Menu");
		}
	}
