using UnityEngine;

public class versio_checler : MonoBehaviour
{

    /// <summary>
    /// Both methods are empty; this component has no effect.
    /// </summary>
    public virtual void Start()
    {
        
    }

    // Update is called once per frame
    public virtual void Update()
    {
    }
}
