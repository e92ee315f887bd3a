/*
 * Each frame it zeroes the object's pitch and roll but keeps its yaw, so the object stays level
 * whatever rotation it inherits or is given.
 */
using System;
using UnityEngine;

[Serializable]
public class RagDollCamera : MonoBehaviour
{
    public virtual void Update()
    {
        Vector3 angles = transform.eulerAngles;
        angles.x = 0;
        transform.eulerAngles = angles;
        angles = transform.eulerAngles;
        angles.z = 0;
        transform.eulerAngles = angles;
    }
    public virtual void Main()
    {
    }

    public RagDollCamera()
    {
    }
}
