/*
 * Shows this renderer only while the player holds a spear.
 */
using UnityEngine;

[System.Serializable]
public class spear_invis_script : MonoBehaviour
{
	void Update()
	{
		if (simple_movement_script.spear == true) renderer.enabled = true;
		else renderer.enabled = false;
	}
}
