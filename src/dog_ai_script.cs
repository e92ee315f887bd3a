using UnityEngine;

[System.Serializable]
public class dog_ai_script : MonoBehaviour
{
	// 1 while the dog holds food for the player.
	[System.NonSerialized]
	public static int mouth;
}
