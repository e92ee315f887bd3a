/*
 * Plays the assigned clip at the object's position when the object is destroyed.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[Serializable]
public class play_sound_on_destroy_script : MonoBehaviour
{
	public AudioClip snd;

	public virtual void OnDestroy()
	{
		AudioSource.PlayClipAtPoint(snd, this.transform.position);
	}

	public static void Main()
	{
	}
}
