/*
 * Each frame the camera eases a tenth of the way toward a goal pose. While backpack.on is false
 * the goal is a point 12 units above and 5 units behind target, pitched down 45 degrees. While it
 * is true the goal is the position and rotation of cameraBehind. Which camera is enabled switches
 * with the flag, and switches to cameraBehind only once this camera is within 0.1 units of it.
 */
using UnityEngine;

public class camera_follow_script : MonoBehaviour {
	
	public Transform target;
	private Vector3 goal_pos = new Vector3 (0, 0, 0);
	private Quaternion goal_rot = Quaternion.Euler (0, 0, 0);
	public Camera cameraOver;
	public Camera cameraBehind;
	
	// Update is called once per frame
	void Update () {
		
		if (!backpack.on) {
			goal_pos = new Vector3 (target.position.x, target.position.y + 12,
		                        target.position.z - 5);
			goal_rot = Quaternion.Euler (45, 0, 0);

		} else {
			goal_pos = cameraBehind.transform.position;
			goal_rot = cameraBehind.transform.rotation;
		}

		float dz = this.transform.position.z - goal_pos.z;
		float dy = this.transform.position.y - goal_pos.y;
		float dx = this.transform.position.x - goal_pos.x;

		// Each angle is wrapped into [-180, 180) so the camera turns the short way: current 350
		// and goal 10 give cycle(-10 - 10) = -20, and subtracting -20/10 moves it 2 degrees toward
		// 10.
		float dxrot = cycle(cycle(this.transform.rotation.eulerAngles.x) - cycle(goal_rot.eulerAngles.x));
		float dyrot = cycle(cycle(this.transform.rotation.eulerAngles.y) - cycle(goal_rot.eulerAngles.y));
		float dzrot = cycle(cycle(this.transform.rotation.eulerAngles.z) - cycle(goal_rot.eulerAngles.z));

		// Each frame removes 10% of the remaining gap, so a gap of 10 becomes 9, then 8.1. The
		// approach never quite arrives and speeds up with frame rate.
		this.transform.position = new Vector3 (transform.position.x - dx/10, transform.position.y - dy/10, transform.position.z - dz/10);

		// The axes are applied one at a time, each reading back the eulerAngles just written.
		this.transform.rotation = Quaternion.Euler (this.transform.rotation.eulerAngles.x - dxrot/10, this.transform.rotation.eulerAngles.y, this.transform.rotation.eulerAngles.z);
		this.transform.rotation = Quaternion.Euler (this.transform.rotation.eulerAngles.x, this.transform.rotation.eulerAngles.y - dyrot/10, this.transform.rotation.eulerAngles.z);
		this.transform.rotation = Quaternion.Euler (this.transform.rotation.eulerAngles.x, this.transform.rotation.eulerAngles.y, this.transform.rotation.eulerAngles.z - dzrot/10);

		float distance = Vector3.Distance (this.transform.position, cameraBehind.transform.position);
		// With backpack.on true but the camera still farther than 0.1 away, neither branch runs
		// and the current camera stays enabled.
		if (backpack.on == true && distance < 0.1f) {
				cameraOver.enabled = false;
				cameraBehind.enabled = true;
		} else if (backpack.on == false) {
				cameraBehind.enabled = false;
				cameraOver.enabled = true;
		}
	}
	
	/// <summary>
	/// C# % keeps the sign of the dividend, so negative remainders are shifted up by 360: -190
	/// gives -10, then 350, and returns 170. 190 gives 10 and returns -170.
	/// </summary>
	public float cycle (float val) {
		
		float _val = (val + 180) % 360;
		
		if (_val < 0)
			_val += 360;
		
		return _val - 180; 
	}
}
