/*
 * Tracks the player's survival stats and draws the HUD. Warmth, stamina, food and fur counts are
 * static, so other scripts and the per-frame Update share one copy. Update drains warmth by furs
 * carried, or faster with the coat off, and lets an empty warmth bar eat into stamina. It also
 * handles dropping and retaking the coat, eating, dog deliveries and one-time hint splashes. OnGUI
 * draws the cold overlay, a compass, bars, counters, and the map and help screens while their keys
 * are held.
 */
using UnityEngine;
using System.Collections;

[System.Serializable, RequireComponent(typeof(AudioSource))]
public class backpack : MonoBehaviour
{
    public Texture2D HUD_framework_texture;
    public Texture2D HUD_backshade_texture;
    public Texture2D HUD_warmth_tile_texture;
    public Texture2D HUD_hp_tile_texture;
    public GUIStyle TextStyle = new GUIStyle();
    public Texture2D map_texture;
    public GameObject rag_prefab;
    /// <summary>
    /// These statics are shared by all instances and by other scripts; Start resets stamina and
    /// warmth to their maxima.
    /// </summary>
    [System.NonSerialized]
    public static float warmth;
    [System.NonSerialized]
    public static float max_warmth = 100f;
    [System.NonSerialized]
    public static float stamina;
    [System.NonSerialized]
    public static float max_stamina = 100f;
    /// <summary>
    /// Counters used while the coat is off: meat2 stops at 4 for dog deliveries, and both are
    /// zeroed when the coat is dropped.
    /// </summary>
    [System.NonSerialized]
    public static int skins2;
    [System.NonSerialized]
    public static int meat2;
    [System.NonSerialized]
    public static float skins;
    [System.NonSerialized]
    public static float meat = 10f;
    public float max_skins = 50f;
    public float max_meat = 50f;
    /// <summary>
    /// True while the coat is worn; it picks the warmth drain rate, which counters the HUD shows,
    /// and which eating and dog branches run.
    /// </summary>
    [System.NonSerialized]
    public static bool on = true;
    /// <summary>
    /// One-shot flags, so each hint splash appears at most once per component lifetime.
    /// </summary>
    private bool cold_before = false;
    private bool eat_before = false;
    private bool froze_before = false;
    [System.NonSerialized]
    public static float cold_factor = 1f;
    public Texture tut_need_coat;
    public Texture tut_eat;
    public Texture tut_froze;
    public Texture cold_overlay;
    public Texture tut_texture;
    /// <summary>
    /// Set when a drop starts and cleared when the coat spawns, which blocks a second drop during
    /// the delay.
    /// </summary>
    [System.NonSerialized]
    public static bool drop_now = false;
    public float drop_timer;
    public GameObject coat_prefab;
    public Texture man_texture;
    public Texture meatTexture;
    public Texture skinTexture;
    public Texture warmthTextTexture;
    public Texture staminaTextTexture;
    public AudioClip drop_snd;
    public virtual void Start()
    {
        stamina = max_stamina;
        warmth = max_warmth;
        drop_now = false;
    }
    /// <summary>
    /// Coroutine that posts the stored player id and the event value as form fields, then prints
    /// any request error after the request finishes.
    /// </summary>
    public virtual System.Collections.IEnumerator sendEventID(object e)
    {
        int pid = PlayerPrefs.GetInt("pid");
        WWWForm form2 = new WWWForm();
        form2.AddField("p",pid);
        form2.AddField("e",System.Convert.ToString(e));
        WWW w2 = new WWW("http://game-events.example/butler/add_iktsua_event.php",form2);
        yield return w2;
        if (w2.error != null)
        {
            print(w2.error);
        }
    }
    /// <summary>
    /// Marks a load in PlayerPrefs and loads the scene matching the stored room number 0 to 3; any
    /// other value loads nothing.
    /// </summary>
    public virtual void die()
    {
        PlayerPrefs.SetInt("load",1);
        if (PlayerPrefs.GetInt("room") == 0)
        {
            Application.LoadLevel("Town");
        }
        else
        {
            if (PlayerPrefs.GetInt("room") == 1)
            {
                Application.LoadLevel("test_scene");
            }
            else
            {
                if (PlayerPrefs.GetInt("room") == 2)
                {
                    Application.LoadLevel("bear_fight");
                }
                else
                {
                    if (PlayerPrefs.GetInt("room") == 3)
                    {
                        Application.LoadLevel("wooly_fight");
                    }
                }
            }
        }
    }
    public virtual void Update()
    {
        // Counts are clamped first, so the warmth formula below never sees more than max_skins
        // furs.
        if (skins>max_skins)
        {
            skins = max_skins;
        }
        if (meat>max_meat)
        {
            meat = max_meat;
        }
        if (on)
        {
            // Drain per second is (max_skins+1-skins)/max_skins times cold_factor: with max_skins
            // 50, no furs lose 1.02 per second and 50 furs lose 0.02.
            warmth = warmth - ((max_skins+1-skins)/max_skins*cold_factor*Time.deltaTime);
        }
        else
        {
            // Without the coat, warmth drops by 2.5 times cold_factor per second regardless of
            // furs.
            warmth = warmth - (cold_factor*Time.deltaTime*2.5f);
        }
        // Warmth is capped at stamina, so low stamina also limits warmth.
        if (warmth>stamina)
        {
            warmth = stamina;
        }
        if (warmth<=0)
        {
            warmth = 0;
            // Once warmth is spent, stamina drains one unit per second.
            stamina = stamina - Time.deltaTime;
        }
        if (stamina <= 0)
        {
            // At zero stamina a ragdoll is spawned at the player's pose and the player object is
            // destroyed.
            stamina = 0;
            Instantiate(rag_prefab, this.transform.position, this.transform.rotation);
            Destroy(this.gameObject);
        }
        if (on)
        {
            // Starts a drop: the sound plays now, and the coat spawns once drop_timer passes below
            // zero.
            if (Input.GetKeyUp("space") && simple_movement_script.can_move && !drop_now)
            {
                GetComponent<AudioSource>().PlayOneShot(drop_snd,1);
                drop_timer = 0.8f;
                drop_now = true;
            }
        }
        else
        {
            if (Input.GetKeyUp("space") && simple_movement_script.can_move)
            {
                // With the coat off, space retakes the coat only if the first object tagged cloak
                // is within squared distance 32, about 5.7 units.
                float cloak_distance = float.PositiveInfinity;
                GameObject cloak;
                cloak = GameObject.FindGameObjectWithTag("cloak");
                if (cloak)
                {
                    cloak_distance = (cloak.transform.position-this.transform.position).sqrMagnitude;
                    if (cloak_distance < 32)
                    {
                        Destroy(cloak.gameObject);
                        on = true;
                    }
                }
            }
        }
        if (warmth >= max_warmth)
        {
            warmth = max_warmth;
        }
        if (stamina >= max_stamina)
        {
            stamina = max_stamina;
        }
        // This check runs before the timer decrements, so the coat appears on the frame after the
        // timer goes negative, just past 0.8 s. It spawns 0.3 below the player and empties the
        // coat-off counters.
        if (drop_timer<0 && drop_now)
        {
            drop_now = false;
            Instantiate(coat_prefab,this.transform.position+new Vector3(0f,-0.3f,0f),Quaternion.identity);
            on = false;
            meat2 = 0;
            skins2 = 0;
        }
        if (drop_timer>0)
        {
            drop_timer = drop_timer - Time.deltaTime;
        }
        // A hint needs no other tut-tagged object alive, so only one splash shows at a time; the
        // alert object keeps the tag until it is dismissed.
        if (GameObject.FindGameObjectsWithTag("tut").Length == 0 && warmth<50 && cold_before == false)
        {
            GameObject hint;
            hint = new GameObject();
            cold_before = true;
            Component hint_alert;
            hint_alert = hint.AddComponent("alert");
            hint.transform.tag = "tut";
            hint_alert.GetComponent<alert>().splash_texture = tut_need_coat;
        }
        if (GameObject.FindGameObjectsWithTag("tut").Length == 0 && warmth<5 && froze_before == false)
        {
            GameObject hint;
            hint = new GameObject();
            froze_before = true;
            Component hint_alert;
            hint_alert = hint.AddComponent("alert");
            hint.transform.tag = "tut";
            hint_alert.GetComponent<alert>().splash_texture = tut_froze;
        }
        if (GameObject.FindGameObjectsWithTag("tut").Length == 0 && stamina<90 && eat_before == false)
        {
            GameObject hint;
            hint = new GameObject();
            eat_before = true;
            Component hint_alert;
            hint_alert = hint.AddComponent("alert");
            hint.transform.tag = "tut";
            hint_alert.GetComponent<alert>().splash_texture = tut_eat;
        }
        // With the coat on, eating spends one meat for +30 stamina and +10 warmth, both capped. It
        // only runs if either stat is below 99, then saves the new count and sends 16 as the event
        // value.
        if (Input.GetKeyUp("q"))
        {
            if (stamina<99 || warmth<99)
            {
                if (meat>0 && on)
                {
                    stamina = Mathf.Min(stamina+30, max_stamina);
                    warmth = Mathf.Min(warmth+10, max_warmth);
                    meat = meat - 1;
                    PlayerPrefs.SetInt("meat",(int)(meat));
                    StartCoroutine_Auto(sendEventID(16));
                }
            }
        }
        if (Input.GetKeyUp("q"))
        {
            if (stamina<99 || warmth<99)
            {
                // The coat-off branch spends meat2 and also lowers meat, matching the dog branch,
                // which raises both.
                if (meat2>0 && on == false)
                {
                    stamina = Mathf.Min(stamina+30, max_stamina);
                    warmth = Mathf.Min(warmth+10, max_warmth);
                    meat = meat - 1;
                    StartCoroutine_Auto(sendEventID(16));
                    meat2--;
                    PlayerPrefs.SetInt("meat",(int)(meat));
                }
            }
        }
        // A dog within squared distance 5 (about 2.2 units) whose mouth is 1 hands over one meat
        // and has its mouth reset to 0; with the coat off, this stops once meat2 reaches 4.
        GameObject dog;
        dog = GameObject.FindGameObjectWithTag("dog");
        if (dog)
        {
            Vector3 to_dog = dog.transform.position - this.transform.position;
            float dist = to_dog.sqrMagnitude;
            if (on && dist<5 && dog_ai_script.mouth == 1)
            {
                dog_ai_script.mouth = 0;
                meat = meat + 1;
            }
            if (on == false && dist<5 && dog_ai_script.mouth == 1 && meat2 < 4)
            {
                dog_ai_script.mouth = 0;
                meat2++;
                meat = meat + 1;
            }
        }
    }
    public Texture2D compass_tex;
    public float angle = 0;
    public Vector2 size = new Vector2(150f,150f);
    public Vector2 pos = new Vector2(0f,0f);
    public Rect rect;
    public Vector2 pivot;
    /// <summary>
    /// Centres the compass rect 100 px in from the bottom-right corner and puts the rotation pivot
    /// at its centre; OnGUI calls this each pass, so it follows screen resizes.
    /// </summary>
    public virtual void UpdateSettings()
    {
        pos = new Vector2(Screen.width - 100f,Screen.height - 100f);
        rect = new Rect(pos.x - size.x*0.5f,pos.y - size.y*0.5f,size.x,size.y);
        pivot = new Vector2(rect.xMin + rect.width*0.5f,rect.yMin + rect.height*0.5f);
    }
    public virtual void OnGUI()
    {
        GUI.depth = 3;
        // The frost overlay fades in below 30 warmth: at 15 its alpha is 0.5, and at 0 it is fully
        // opaque.
        if (warmth<30)
        {
            Color prev_color;
            prev_color = GUI.color;
            GUI.color = new Color(1f,1f,1f,1-warmth/30f);
            GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),cold_overlay,ScaleMode.StretchToFill,true,10.0f);
            GUI.color = prev_color;
        }

        GUI.depth = 1;
        UpdateSettings();
        Matrix4x4 saved_matrix;
        saved_matrix = GUI.matrix;
        // Rotates by the player's negated yaw plus 180 around the compass centre; the saved matrix
        // is restored afterwards, so later drawing is not rotated.
        GUIUtility.RotateAroundPivot(-this.transform.rotation.eulerAngles.y+180,pivot);
        GUI.DrawTexture(rect,compass_tex);
        GUI.matrix = saved_matrix;
        GUI.backgroundColor = Color.clear;
        // food&skins indicator
        GUI.DrawTexture(new Rect(0,0,Screen.width*0.26f,Screen.height*0.214f),HUD_backshade_texture);
        // Bar widths scale with the stamina and warmth fractions of their maxima and are drawn
        // between the backshade and the frame.
        GUI.DrawTexture(new Rect(Screen.width*5/64f,Screen.height*0.07f,(Screen.width*0.293f/2)*(stamina/max_stamina),Screen.height*0.069f/2),HUD_hp_tile_texture);
        GUI.DrawTexture(new Rect(Screen.width*0.02625f,Screen.height*0.144444f,(Screen.width*0.274f/2)*(warmth/max_warmth),Screen.height*0.05111f/2),HUD_warmth_tile_texture);
        GUI.DrawTexture(new Rect(0,0,Screen.width*0.26f,Screen.height*0.214f),HUD_framework_texture);
        // With the coat on, the HUD shows meat out of max_meat and the fur total; with it off, it
        // shows meat2 out of 4 and skins2.
        if (on)
        {
            GUI.Label(new Rect(Screen.width*0.019375f,Screen.height*0.043333f,Screen.width*0.0775f/2,Screen.height*0.19f/3),"Food: \n" + Mathf.Round(meat)+"/"+Mathf.Round(max_meat),TextStyle);
            GUI.Label(new Rect(Screen.width*0.024375f,Screen.height*0.171111f,Screen.width*0.09375f/2,Screen.height*0.07f/3),"Furs: " + Mathf.Round(skins),TextStyle);
        }
        else
        {
            GUI.Label(new Rect(Screen.width*0.019375f,Screen.height*0.043333f,Screen.width*0.0775f/2,Screen.height*0.19f/3),"Food: \n" + Mathf.Round(meat2) + "/" + 4,TextStyle);
            GUI.Label(new Rect(Screen.width*0.024375f,Screen.height*0.171111f,Screen.width*0.09375f/2,Screen.height*0.07f/3),"Furs: " + Mathf.Round(skins2),TextStyle);
        }
        if (Input.GetKey("m"))
        {
            GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),map_texture,ScaleMode.StretchToFill,true,10.0f);
            // World x offset by 1000 and z are each divided by 4000 and scaled onto the map area.
            // Y is flipped because GUI y grows downward, and -25 centres the 50 px marker.
            GUI.DrawTexture(new Rect(972f*Screen.width/3200f+(((this.transform.position.x+1000)/4000)*(0.425f*Screen.width))-25,Screen.height-(188*Screen.height/1800f+(this.transform.position.z/4000)*(0.78444445f*Screen.height))-25,50,50),man_texture,ScaleMode.StretchToFill,true,10);
        }
        if (Input.GetKey("t"))
        {
            GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),tut_texture,ScaleMode.StretchToFill,true,10);
        }
    }
}
