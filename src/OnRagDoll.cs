/*
 * Keeps the camera in cam1 switched off every frame while this component is active.
 */
using System;
using UnityEngine;

[Serializable]
public class OnRagDoll : MonoBehaviour
{
    public Camera cam1;

    public virtual void Start()
    {
    }

    public virtual void Update()
    {
        cam1.enabled = false;
    }

    public virtual void Main()
    {
    }

    public OnRagDoll()
    {

    }
}
