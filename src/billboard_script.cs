/*
 * Each frame, moves this object onto the assigned target's position when one is set.
 */
using UnityEngine;

[System.Serializable]
public class billboard_script : MonoBehaviour
{
    public Transform playa;
    public virtual void Update()
    {
        if (playa)
        {
            this.transform.position = playa.transform.position;
        }
    }
}
