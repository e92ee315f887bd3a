/*
 * On start, drops the object onto the ground. It places the object offset_y above a downward
 * raycast hit within 1000 units whose collider is tagged terrain or drift. It destroys the object
 * if neither tag is hit or if it ends at height 80 or above.
 */
using UnityEngine;

public class jump_to_ground_Script : MonoBehaviour {
	public float offset_y;
	public bool down;

   void Start() {
       RaycastHit hit = new RaycastHit();

       if (Physics.Raycast(this.transform.position, new Vector3(0,-1,0), out hit, 1000)
           && hit.collider.gameObject.CompareTag("terrain")) {
           this.transform.position = hit.point + new Vector3(0, offset_y, 0);
		   down = true;
	   }
	   // This raycast starts from the possibly already moved position.
	   if (Physics.Raycast(this.transform.position, new Vector3(0,-1,0), out hit, 1000) && hit.collider.gameObject.CompareTag("drift")) {
           this.transform.position = hit.point + new Vector3(0, offset_y, 0);
		   down = true;

	   }
	   if (!(down)) {
		   GameObject.Destroy(this.gameObject);
	   }
	   if (this.transform.position.y >= 80) {
		   GameObject.Destroy(this.gameObject);
		}
   }
}
