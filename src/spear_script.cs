/*
 * Flies a thrown spear straight ahead at a fixed speed and tilts its heading further downward as
 * its squared distance from the Player-tagged object grows. Start plays the throw sound, aims at
 * mouse_follow.aim_point and sets simple_movement_script.range to 0. The timeout and height checks
 * destroy the spear and set simple_movement_script.spear back to true, while a terrain hit instead
 * leaves a spear_stuck copy at its position.
 */
using System;
using UnityEngine;

[ System.Serializable][ UnityEngine.RequireComponent (typeof(UnityEngine.AudioSource))]
public class spear_script : MonoBehaviour
{
    public float startx;
    public float starty;
    public float startz;
    public float endx;
    public float endy;
    public float endz;
    public int max_height = 2;
    [NonSerialized]
    public static float percent_to_goal;
    private float dist;
    private float angle;
    public Transform spear_stuck;
    public AudioClip throw_snd;
    private float alive_timer;
    public virtual void Start()
    {
        this.audio.PlayOneShot(this.throw_snd, 1);
        Vector3 diff = mouse_follow.aim_point - this.transform.position;
        diff.Normalize();
        this.transform.forward = diff;
        simple_movement_script.range = 0;
        this.alive_timer = 0;
    }

    public virtual void Update()
    {
        this.alive_timer += Time.deltaTime;
        if (this.alive_timer > 26f)
        {
            UnityEngine.Object.Destroy(this.gameObject);
            simple_movement_script.spear = true;
        }

        // Moves 32 units per second along the current heading.
        this.transform.position = this.transform.position + Time.deltaTime * 32 * this.transform.forward;
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        Vector3 diff = player.transform.position - this.transform.position;
        float distance_sq = diff.sqrMagnitude;
        // More than 50 units of height difference from the player ends the throw.
        if (Mathf.Abs(diff.y) > 50)
        {
            UnityEngine.Object.Destroy(this.gameObject);
            simple_movement_script.spear = true;
        }

        // The thresholds are squared distances (about 7.1, 24.5 and 26.5 units). Each passing
        // block replaces y rather than adding to it, so the farthest band wins. At 60 frames per
        // second, y is about -0.1, -0.117 or -0.133 before the assignment normalizes the heading.
        if (distance_sq > 50)
        {
            Vector3 forward = this.transform.forward;
            forward.y = -Time.deltaTime * 6;
            this.transform.forward = forward;
        }

        if (distance_sq > 600)
        {
            Vector3 forward = this.transform.forward;
            forward.y = -Time.deltaTime * 7;
            this.transform.forward = forward;
        }

        if (distance_sq > 700)
        {
            Vector3 forward = this.transform.forward;
            forward.y = -Time.deltaTime * 8;
            this.transform.forward = forward;
        }
    }

    public virtual void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.tag == "terrain")
        {
            UnityEngine.Object.Instantiate(this.spear_stuck, this.transform.position, Quaternion.identity);
            UnityEngine.Object.Destroy(this.gameObject);
        }

    }
}
