/*
 * Runs a repeating 600-second cycle of light, snow, cold and fog from the dt countdown, and shows
 * a tutorial map once. While no object tagged "tut" exists and map_shown is false, Update creates
 * one with an alert component whose splash texture is tut_map. In the first 45 seconds after each
 * reset the scene brightens and clears, and in the last 45 it darkens. When dt drops below zero it
 * restarts at 600.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class time_keeper_script : MonoBehaviour
{
	public float fadeSpeed = 1.5f;

	private bool sceneStarting = true;

	private bool sceneEnding;

	public int food_for_winter = 10;

	[NonSerialized]
	public static int year = 1;

	[NonSerialized]
	public static int lifetime = 1;

	public float time_factor = 0.00166f;

	private float deltaT;

	public Texture tut_map;

	public bool map_shown;

	/// <summary>
	/// Starts at 100, so the first cycle begins 100 seconds from its end and dimming starts after
	/// 55 seconds.
	/// </summary>
	private float dt = 100f;

	public virtual void Awake()
	{
	}

	public virtual void Update()
	{
		if (GameObject.FindGameObjectsWithTag("tut").Length == 0 && !map_shown)
		{
			GameObject hint = new GameObject();
			map_shown = true;
			Component hint_alert = hint.AddComponent("alert");
			hint.transform.tag = "tut";
			RuntimeServices.SetProperty(hint_alert.GetComponent("alert"), "splash_texture", tut_map);
		}
		dt -= Time.deltaTime;
		// For the last 45 seconds of a cycle, lights dim and snow thickens on every frame, so that
		// effect grows with frame rate; cold rises 5% a second.
		if (dt < 45f)
		{
			int i = 0;
			GameObject[] lights = GameObject.FindGameObjectsWithTag("light");
			int count = lights.Length;
			while (i < count)
			{
				lights[i].gameObject.light.intensity /= 1.001f;
				i++;
			}
			backpack.cold_factor *= Mathf.Pow(1.05f, Time.deltaTime);
			particleSystem.emissionRate *= 1.002f;
			RenderSettings.fogEndDistance /= 1.001f;
		}
		if (dt < 15f)
		{
			RenderSettings.fogEndDistance /= 1.006f;
		}
		if (dt > 555f)
		{
			int i = 0;
			GameObject[] lights = GameObject.FindGameObjectsWithTag("light");
			int count = lights.Length;
			while (i < count)
			{
				lights[i].gameObject.light.intensity *= 1.001f;
				i++;
			}
			// Divides by the same per-second factor, so 45 seconds of recovery cancel 45 seconds
			// of cold growth at any frame rate.
			backpack.cold_factor /= Mathf.Pow(1.05f, Time.deltaTime);
			particleSystem.emissionRate /= 1.002f;
			RenderSettings.fogEndDistance *= 1.001f;
		}
		if (dt > 585f)
		{
			RenderSettings.fogEndDistance *= 1.006f;
		}
		if (dt < 0)
		{
			dt = 600f;
		}
	}

	public virtual void Main()
	{
	}
}
