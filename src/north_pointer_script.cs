using UnityEngine;

/// The compass that points north, attached to amulet
/// *on hold*
[System.Serializable]
public class north_pointer_script : MonoBehaviour
{
    public Transform playa;
    public north_pointer_script() { }
    public virtual void Start() { }
    /// <summary>
    /// Follows the player 6.4 units along world z and leaves rotation unchanged.
    /// </summary>
    public virtual void Update() { transform.position = playa.gameObject.transform.position + new Vector3(0.0f, 0.0f, 6.4f); }
}
