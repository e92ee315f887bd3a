using UnityEngine;


///Places the Mammoth babies next to Mom when she is killed.
///Script attached to empty parent of Mamoth Father
///Once Mammoth Father is destroyed (and the script stops), the code will check for completion of the other bear rooms and goto end.
[RequireComponent(typeof(AudioSource))]
[System.Serializable]
public class mammoth_manager : MonoBehaviour
{
    public mammoth_manager() { }
    /// <summary>
    /// Static, so it outlives scene loads; Start resets it to 0 on each visit.
    /// </summary>
    [System.NonSerialized]static public int num_killed = new int();
    public float wait;
    private bool parents = false;
    public Transform mam_pref;
    public AudioClip start_song;
    public AudioClip loop_song;
    public virtual void Update()
    {
        backpack.cold_factor = 1.8f;
        // When the opening song ends, the loop clip takes over and restarts whenever it stops.
        if (!audio.isPlaying)
        {
            audio.clip = loop_song;
            audio.Play();
        }
        // The parents flag makes the two extra creatures spawn only once, 10 units to either side
        // and 5 up.
        if( (num_killed == 1) && (!parents) ){
            Instantiate(mam_pref, transform.position + new Vector3(10.0f,5.0f,0), Quaternion.identity);
            Instantiate(mam_pref, transform.position + new Vector3(-10.0f,5.0f,0), Quaternion.identity);
            parents = true;
        }
        else if (num_killed == 3){
            // wait is still 0 only on the first frame with three kills, so bosskill rises by one.
            if (wait == 0)
                PlayerPrefs.SetInt("bosskill", PlayerPrefs.GetInt("bosskill") + 1);
            wait += Time.deltaTime;
        }
        // Ten seconds after the third kill; a bosskill of 3, or above 4, falls through to cut5.
        if (wait > 10)
            if (PlayerPrefs.GetInt("bosskill") == 1)
                Application.LoadLevel("cut2");
            else if (PlayerPrefs.GetInt("bosskill") == 2)
                Application.LoadLevel("cut3");
            else if (PlayerPrefs.GetInt("bosskill") == 4)
                Application.LoadLevel("cut4");
            else Application.LoadLevel("cut5");
    }//end update
    public virtual void Start()
    {
        num_killed = 0;
        audio.clip = start_song;
        audio.Play();
        PlayerPrefs.SetInt("room", 3);
    }//end start
}//end mammoth_manager
