/*
 * Every frame, shows the renderer unless the stored lifestage is 0.
 */
using UnityEngine;

public class visis_invis : MonoBehaviour {
	
	public virtual void Update () 
	{
		if(PlayerPrefs.GetInt("lifestage")!=0)
			renderer.enabled=true;
		else
			renderer.enabled=false;
	}
}
