using UnityEngine;

/// <summary>
/// Holds two transform references and no behaviour.
/// </summary>
public class landmark : MonoBehaviour {
	public Transform playa;
	public Transform fp;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
