/*
 * Drives a boss animal through an integer state machine that Update polls each frame. It idles (7)
 * until its threat comes near, then charges (8). A spear hit caught in OnCollisionEnter makes it
 * flee (9); afterwards it either loses a hit point and charges again by way of 10, or, with hp
 * spent, makes a final charge (3) and dies (6). FindClosestThreat picks the threat from the player
 * and objects tagged seal, and cycle and angle_rotate wrap and step the yaw angles used for
 * steering. On death it reports an event, counts the kill in PlayerPrefs, spawns drops and later
 * loads a cutscene chosen by the kill count.
 */
using System;
using System.Collections;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class MooseBoss : MonoBehaviour
{
    public float sight_range = 200f;
    public float avoid_range = 140f;
    public float charge_range = 80f;
    /// <summary>
    /// Update and FindClosestThreat overwrite this with the squared distance to the player on the
    /// first frame a player exists, so the inspector value is replaced.
    /// </summary>
    public float distance_to_guy = 6f;
    public Transform meat;
    public Transform skin;
    public Transform spear;
    public Transform spear_parent;
    public GameObject rag_prefab;
    public Transform spear_stuck;
    /// <summary>
    /// The boss checks hp, then lowers it, each time it gets clear while fleeing. With hp = 1 the
    /// first escape goes to state 10 (hp 0) and the second goes to state 3 (the death charge).
    /// </summary>
    public int hp = 1;
    /// <summary>
    /// Seconds spent dead in state 6; once past 10 the cutscene loads.
    /// </summary>
    public float wait;

    /// <summary>
    /// 3 is the death charge, 6 dead, 7 idle, 8 charging, 9 fleeing after a spear hit, and 10 the
    /// clear-up after a hit before charging again.
    /// </summary>
    private int state;
    private float idle_walk_timer = 10f;
    private bool drift;
    /// <summary>
    /// Countdown of the death charge: thrash plays until 1 second is left, the die animation plays
    /// after that, and the kill is recorded at 0.1.
    /// </summary>
    private float death_charge_time = 4.2f;
    private int shake_timer = -100;
    /// <summary>
    /// Speed multiplier held in [0.8, 2.5]. It grows while the boss faces its target and shrinks
    /// while it turns, and turn rate scales with 2.5 - ram_speed, so a fast boss steers poorly.
    /// </summary>
    private float ram_speed = 1f;
    private GameObject threat;
    /// <summary>
    /// Copy of spear_parent attached as a child on a spear hit; state 6 retags it.
    /// </summary>
    private Transform stuck_spear;

    public virtual void Start()
    {
        animation.CrossFade("idle");
        // Begins idle; state 7 waits for a threat to come near.
        state = 7;
    }

    /// <summary>
    /// Posts the player id from PlayerPrefs pid and the event code e as a form, waits for the
    /// request to finish and prints any error; it runs as a coroutine.
    /// </summary>
    public virtual IEnumerator sendEventID(object e)
    {
        int pid=PlayerPrefs.GetInt("pid");
        WWWForm form2=new WWWForm();
        form2.AddField("p",pid);
        // e is an object, so AddField is invoked through the runtime and the overload is picked
        // from the boxed value, an int for code 14.
        UnityRuntimeServices.Invoke(form2, "AddField", new object[] {"e", e}, typeof(MonoBehaviour));
        WWW w2=new WWW("http://events.example/butler/add_iktsua_event.php", form2);
        yield return w2;
        if(w2.error!=null)
            print(w2.error);
    }

    public virtual void Update()
    {

        GameObject player = GameObject.FindGameObjectWithTag("Player");
        // Nothing runs without a player, which also stops the boss after OnCollisionEnter destroys
        // the player.
        if (player == null) return;
        Vector3 to_player = player.transform.position - transform.position;
        distance_to_guy = to_player.sqrMagnitude;
        // Everything below, the death timers included, only advances while the player is within
        // about 41.2 units (squared 1700); farther away the boss freezes in place.
        if (distance_to_guy < 1700)
        {
        // May be a seal rather than the player; see FindClosestThreat.
        threat = FindClosestThreat();
        Vector3 toThreat = threat.transform.position - transform.position;
        // sqr_distance is squared, so 1000, 300 and 60 mean about 31.6, 17.3 and 7.7 units.
        float sqr_distance = toThreat.sqrMagnitude;
        if (state == 10)
        {
            GameObject[] spears = GameObject.FindGameObjectsWithTag("spear2");
            // With no stray spear left and the shake finished, it just resumes charging.
            // Otherwise, even when shake is still playing and no spears are found, it destroys any
            // spears, spawns spear_stuck at the boss and then resumes charging.
            if (spears.Length == 0 && !animation.IsPlaying("shake"))
            {
                state = 8;
            }
            else
            {
                foreach (GameObject s in spears)
                {
                    Destroy(s.gameObject);
                }
                Instantiate(spear_stuck, transform.position, Quaternion.identity);
                state = 8;
            }
        }
        else if (state == 7)
        {
            // Idle ends only here or through a spear hit in OnCollisionEnter.
            if (sqr_distance < 1000)
            {
                state = 8;
            }
        }
        else if (state == 8)
        {
            animation.CrossFade("thrash");
            // LookAt only measures the yaw toward the threat; the old rotation is put back, so
            // target_y is the target yaw and current_y the current one.
            Quaternion old_rotation = transform.rotation;
            transform.LookAt(threat.transform.position);
            var target_y = transform.rotation.eulerAngles.y;
            transform.rotation = old_rotation;
            var current_y = transform.rotation.eulerAngles.y;
            // With a 180° step, angle_rotate returns target_y, so this is the wrapped heading
            // error: current_y 350, target_y 10 gives 10 - (-10) = 20, under 45, so speed rises.
            if (Mathf.Abs(RuntimeServices.UnboxSingle(cycle(RuntimeServices.UnboxSingle(cycle(angle_rotate(current_y, target_y, 180), -180, 180)) - RuntimeServices.UnboxSingle(cycle(current_y, -180, 180)), -180, 180))) < 45)
            {
                // Changes per frame, not per second: climbing from 0.8 to 2.5 takes 170 frames.
                ram_speed += 0.01f;
            }
            else
            {
                ram_speed -= 0.01f;
            }
            if (ram_speed < 0.8f)
            {
                ram_speed = 0.8f;
            }
            else if (ram_speed > 2.5f)
            {
                ram_speed = 2.5f;
            }
            // Within about 7.7 units the attack animation replaces the thrash set above.
            if (sqr_distance < 60)
            {
                animation.CrossFade("attack");
            }
            else
            {
                animation.CrossFade("thrash");
            }
            // The turn limit in degrees per second is 45 to 59 times (2.5 - ram_speed). At 0.8
            // that is 76.5 to 100.3; at 2.5 it is zero, so the boss runs straight until it slows.
            transform.rotation = Quaternion.Euler(0, RuntimeServices.UnboxSingle(angle_rotate(current_y, target_y, (45 + UnityEngine.Random.Range(0, 15)) * (2.5f - ram_speed) * Time.deltaTime)), 0);
            // drift is true while the boss is inside a trigger tagged drift and cuts forward speed
            // to 65%. Normal speed is 12 units per second times ram_speed, so 9.6 to 30.
            if (!drift)
            {
                transform.Translate(Vector3.forward * Time.deltaTime * 12 * ram_speed);
            }
            else
            {
                transform.Translate(Vector3.forward * Time.deltaTime * 12 * ram_speed * 0.65f);
            }
        }
        else if (state == 9)
        {
            Debug.Log("avoid");
            shake_timer = (int) (shake_timer - Time.deltaTime);
            if (sqr_distance < 60)
            {
                animation.CrossFade("attack");
            }
            else
            {
                animation.CrossFade("thrash");
            }
            Quaternion old_rotation = transform.rotation;
            transform.LookAt(threat.transform.position);
            // The facing yaw minus 180 points straight away from the threat: 30 gives -150, which
            // reads back from eulerAngles as 210.
            float away = transform.rotation.eulerAngles.y - 180;
            Quaternion away_rotation = transform.rotation;
            Vector3 away_euler = away_rotation.eulerAngles;
            away_euler.y = away;
            away_rotation.eulerAngles = away_euler;
            transform.rotation = away_rotation;
            var target_y = transform.rotation.eulerAngles.y;
            transform.rotation = old_rotation;
            var current_y = transform.rotation.eulerAngles.y;
            // Fleeing turns at a fixed 90 degrees per second and runs at 16 units per second times
            // ram_speed.
            transform.rotation = Quaternion.Euler(0, RuntimeServices.UnboxSingle(angle_rotate(current_y, target_y, 90 * Time.deltaTime)), 0);
            if (!drift)
            {
                transform.Translate(Vector3.forward * Time.deltaTime * 16 * ram_speed);
            }
            else
            {
                transform.Translate(Vector3.forward * Time.deltaTime * 16 * ram_speed * 0.65f);
            }
            if (sqr_distance > 300)
            {
                // Getting clear ends the flee. hp is tested before the decrement below, so
                // positive hp means another charge, and zero or less means the death charge.
                if (hp > 0)
                {
                    state = 10;
                }
                else
                {
                    state = 3;
                }
                hp = hp - 1;
                animation.CrossFade("shake");
            }
        }

        // This is a separate if, so a flee that ends in state 3 starts the death charge in the
        // same frame; the state 6 block below likewise runs on the frame state 6 is set.
        if (state == 3)
        {
            Quaternion old_rotation = transform.rotation;
            transform.LookAt(threat.transform.position);

            var target_y = transform.rotation.eulerAngles.y;
            transform.rotation = old_rotation;
            var current_y = transform.rotation.eulerAngles.y;
            // Same speed rule as charging, but with a wider 65 degree tolerance.
            if (Mathf.Abs(RuntimeServices.UnboxSingle(cycle(RuntimeServices.UnboxSingle(cycle(angle_rotate(current_y, target_y, 180), -180, 180)) - RuntimeServices.UnboxSingle(cycle(current_y, -180, 180)), -180, 180))) < 65)
            {
                ram_speed += 0.01f;
            }
            else
            {
                ram_speed -= 0.01f;
            }
            if (ram_speed < 0.8f)
            {
                ram_speed = 0.8f;
            }
            else if (ram_speed > 2.5f)
            {
                ram_speed = 2.5f;
            }
            // The turn limit is 90 times (2.5 - ram_speed) degrees per second, 153 at the slowest;
            // forward speed is 13 units per second times ram_speed.
            transform.rotation = Quaternion.Euler(0, RuntimeServices.UnboxSingle(angle_rotate(current_y, target_y, 90 * (2.5f - ram_speed) * Time.deltaTime)), 0);
            if (!drift)
            {
                transform.Translate(Vector3.forward * Time.deltaTime * 13 * ram_speed);
            }
            else
            {
                transform.Translate(Vector3.forward * Time.deltaTime * 13 * ram_speed * 0.65f);
            }
            // Starting from 4.2, thrash plays for 3.2 seconds and die for the rest, and the kill
            // happens after 4.1 seconds.
            death_charge_time -= Time.deltaTime;
            if (death_charge_time > 1f)
            {
                animation.CrossFade("thrash");
            }
            else
            {
                animation.CrossFade("die");
            }
            if (death_charge_time <= 0.1f)
            {
                // Event code 14 reports the kill; switching to state 6 makes this block run only
                // once.
                StartCoroutine_Auto(sendEventID(14));
                state = 6;
                // The running kill count picks the cutscene below.
                PlayerPrefs.SetInt("bosskill", PlayerPrefs.GetInt("bosskill") + 1);
                // Drops three meat and three skin, 5 units above the body.
                Instantiate(meat, transform.position + new Vector3(0, 5, 0), Quaternion.identity);
                Instantiate(skin, transform.position + new Vector3(0, 5, 0), Quaternion.identity);
                Instantiate(meat, transform.position + new Vector3(0, 5, 0), Quaternion.identity);
                Instantiate(skin, transform.position + new Vector3(0, 5, 0), Quaternion.identity);
                Instantiate(meat, transform.position + new Vector3(0, 5, 0), Quaternion.identity);
                Instantiate(skin, transform.position + new Vector3(0, 5, 0), Quaternion.identity);
            }
        }
        if (state == 6)
        {
            // Repeats each frame while dead: the spear is retagged, the collider becomes a trigger
            // and the rigidbody is removed, so the body stops blocking movement.
            stuck_spear.tag = "spear2";
            gameObject.collider.isTrigger = true;
            Destroy(rigidbody);
            wait += Time.deltaTime;
        }
        // A kill count of 1 loads cut2, 2 loads cut3, 4 loads cut4, and any other count, 3
        // included, loads cut5.
        if (wait > 10)
        {
                if (PlayerPrefs.GetInt("bosskill") == 1)
                {
                    Application.LoadLevel("cut2");
                }
                else if (PlayerPrefs.GetInt("bosskill") == 2)
                {
                    Application.LoadLevel("cut3");
                }
                else if (PlayerPrefs.GetInt("bosskill") == 4)
                {
                    Application.LoadLevel("cut4");
                }
                else
                {
                    Application.LoadLevel("cut5");
                }
        }
        }
    }

    /// <summary>
    /// Wraps val into [min, max) using a rounded span. Remainders keep their sign, so a negative
    /// one gets one span added. For example, cycle(190, -180, 180) gives 370 % 360 = 10, then -170;
    /// cycle(-190, -180, 180) gives -10, then 350, then 170. Operators are resolved at runtime on
    /// the boxed values.
    /// </summary>
    [DuckTyped()]
    public virtual object cycle(object val, object min, object max)
    {
        float span = Mathf.Round(RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Subtraction", max, min)));
        object remainder = RuntimeServices.InvokeBinaryOperator("op_Modulus", RuntimeServices.InvokeBinaryOperator("op_Subtraction", val, min), span);
        if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", remainder, 0)))
        {
            remainder = RuntimeServices.InvokeBinaryOperator("op_Addition", remainder, span);
        }
        return RuntimeServices.InvokeBinaryOperator("op_Addition", remainder, min);
    }

    /// <summary>
    /// Moves angle toward target by at most speed along the shorter way round. Angle 350, target 10
    /// and speed 5 give a diff of 20 and return 355. Once the target is within reach, it returns
    /// target itself, unwrapped.
    /// </summary>
    [DuckTyped()]
    public virtual object angle_rotate(object angle, object target, object speed)
    {
        object diff = cycle(RuntimeServices.InvokeBinaryOperator("op_Subtraction", target, angle), -180, 180);
        if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", diff, RuntimeServices.InvokeUnaryOperator("op_UnaryNegation", speed))))
        {
            return RuntimeServices.InvokeBinaryOperator("op_Subtraction", angle, speed);
        }
        else
        {
            if (!RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", diff, speed)))
            {
                return target;
            }
            else
            {
                return RuntimeServices.InvokeBinaryOperator("op_Addition", angle, speed);
            }
        }
    }

    /// <summary>
    /// Runs as a coroutine so the player-kill case can wait. A spear hit in any state except dead
    /// starts a flee, even during the death charge, and replaces the thrown spear with a child copy
    /// at the same pose.
    /// </summary>
    public virtual IEnumerator OnCollisionEnter(Collision other)
    {
        if (other.gameObject.tag == "spear" && state != 6)
        {
            state = 9;

            stuck_spear = (Transform) Instantiate(spear_parent, other.gameObject.transform.position, other.gameObject.transform.rotation);
            stuck_spear.parent = transform;
            Destroy(other.gameObject);
        }
        // Touching the player swaps it for a ragdoll at the same pose; after 10 seconds, die
        // reloads a scene.
        if (other.gameObject.tag == "Player" && state != 6)
        {
            Instantiate(rag_prefab, other.gameObject.transform.position, other.gameObject.transform.rotation);
            Destroy(GameObject.FindGameObjectWithTag("Player"));
            yield return new WaitForSeconds(10);
            die();
        }
    }

    /// <summary>
    /// Sets load to 1 and loads the scene for the saved room 0 to 3; any other room value loads
    /// nothing.
    /// </summary>
    public virtual void die()
    {
        PlayerPrefs.SetInt("load", 1);
        if (PlayerPrefs.GetInt("room") == 0)
        {
            Application.LoadLevel("Town");
        }
        else if (PlayerPrefs.GetInt("room") == 1)
        {
            Application.LoadLevel("test_scene");
        }
        else if (PlayerPrefs.GetInt("room") == 2)
        {
            Application.LoadLevel("bear_fight");
        }
        else if (PlayerPrefs.GetInt("room") == 3)
        {
            Application.LoadLevel("wooly_fight");
        }
    }

    public virtual void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "drift")
        {
            drift = true;
        }
    }

    public virtual void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "drift")
        {
            drift = false;
        }
    }

    /// <summary>
    /// Compares squared distances and also refreshes distance_to_guy. The player wins unless the
    /// nearest seal is closer by more than 100 squared units: a player at 400 against a seal at 350
    /// picks the player, but against a seal at 250 it picks the seal. With no seals the distance
    /// stays infinite and the player is returned.
    /// </summary>
    public virtual GameObject FindClosestThreat()
    {
        float distance = Mathf.Infinity;
        GameObject closest = null;
        Vector3 to_seal;
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        Vector3 to_player = player.transform.position - transform.position;
        distance_to_guy = to_player.sqrMagnitude;
        GameObject[] seals = GameObject.FindGameObjectsWithTag("seal");
        foreach (GameObject seal in seals)
        {
            to_seal = seal.transform.position - transform.position;
            float objectDistance = to_seal.sqrMagnitude;
            if (objectDistance < distance)
            {
                closest = seal;
                distance = objectDistance;
            }
        }
        if (distance_to_guy - 100 < distance)
        {
            return player;
        }
        else
        {
            return closest;
        }
    }

    public virtual void Main()
    {
    }
}
