using UnityEngine;

/// Points to bear door using 3d model.
/// Attached to Arrows, neccessary path variables set in inspector.
[System.Serializable]
public class point_to_door : MonoBehaviour
{
    public Transform target;
    public Transform playa;
    public point_to_door(){}
    public virtual void Update()
    {
        // Using the arrow's own height keeps the turn horizontal.
        if(target)
            transform.LookAt(new Vector3(target.position.x, transform.position.y, target.position.z));
        // With a target, LookAt resets rotation each frame, so this 135 degree offset never builds
        // up.
        transform.Rotate(new Vector3(0, 135, 0));
        if(playa)
            transform.position = playa.gameObject.transform.position + new Vector3(0.0f, 0.4f, 0.0f);
    }
}
