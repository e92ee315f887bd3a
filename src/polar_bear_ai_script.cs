/*
 * Drives a boss bear as a state machine run from Update: it sleeps (7) until its nearest threat
 * comes close, charges (8), flees after a spear hit (9), shakes the spear off (10) and charges
 * again, and after its last hit makes a dying charge (3) before lying dead (6). OnCollisionEnter
 * moves it into fleeing on spear hits and kills the player on contact. FindClosestThreat picks the
 * target each frame, and cycle and angle_rotate turn the bear's yaw gradually toward a goal. Each
 * kill is counted in PlayerPrefs, and that count selects the cutscene loaded afterwards.
 */
using System.Collections;
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;
[Serializable]
public class polar_bear_ai_script : MonoBehaviour{
private int state;
private float idle_walk_timer = 10f;
private bool drift= false;
/// <summary>
/// Seconds left in the dying charge; the die animation starts at 1 and the kill is finalized at
/// 0.1.
/// </summary>
private float death_charge_time = 4.2f;
public float sight_range= 200f;
public float avoid_range= 140f;
public float charge_range= 80f;
public float distance_to_guy= 6f;
private int shake_timer= -100;
/// <summary>
/// Multiplier on move speed in the charge states; it rises by 0.01 per frame while the bear faces
/// its target, falls otherwise, and also shrinks the turn rate.
/// </summary>
private float ram_speed= 1f;
private object threat;
private Transform stuck_spear;
public Transform meat;
public Transform skin;
public Transform spear;
public Transform spear_parent;
public GameObject rag_prefab;
public Transform spear_stuck;
/// <summary>
/// With the default 1, the first spear hit leads to shaking (hp becomes 0) and the second to the
/// dying charge.
/// </summary>
public int hp= 1;
/// <summary>
/// Seconds spent dead; past 10 a cutscene is loaded.
/// </summary>
public float wait= 0.0f;
public virtual void  Start (){
animation.CrossFade("bear_sleep");
state= 7;
 }
/// <summary>
/// Posts the stored player id and the event value as form fields and waits for the request; an
/// error is only printed.
/// </summary>
public virtual IEnumerator  sendEventID ( object e ){
var pid= (PlayerPrefs.GetInt("pid"));
var form2= (new WWWForm());
form2.AddField("p",pid);
RuntimeServices.Invoke(form2, "AddField", new object[]{ "e", e });
var w2= new WWW("http://stats.example/butler/add_iktsua_event.php",form2);
yield return w2;
if(w2.error != null) {
print(w2.error);
}
 }
public virtual void  Update (){
threat= FindClosestThreat();
// With no player, nothing moves or changes state, which includes every frame after the player is
// killed on contact.
if(threat == null) return;
var distance_vector = ((GameObject)threat).transform.position - transform.position;
var distance_squared= distance_vector.sqrMagnitude;
if(state == 10) {
stuck_spear.tag= "spear2";
var spears= GameObject.FindGameObjectsWithTag("spear2");
if(spears.Length == 0 && !animation.IsPlaying("bear_shake")) {
state= 8;
} else {
var index= 0;
var count= spears.Length;
// The just-retagged stuck spear is among those found, so it is destroyed with any other spear2
// object and replaced by a loose spear_stuck at the bear.
for (;index <count; index++){
Destroy(spears[index].gameObject);
 }
Instantiate(spear_stuck, transform.position, Quaternion.identity);
state= 8;
}
} else {
if(state == 7) {
// Wakes when the squared distance drops below 1000, about 31.6 units.
if(RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", distance_squared, 1000))) {
state= 8;
}
} else {
if(state == 8) {
animation.CrossFade("bear_run");
var old_rotation= transform.rotation;
// LookAt only reads the yaw toward the threat; the old rotation is restored so the turn can be
// applied gradually.
transform.LookAt(((GameObject)threat).transform.position);
var target_y= transform.rotation.eulerAngles.y;
transform.rotation= old_rotation;
var current_y= transform.rotation.eulerAngles.y;
// With speed 180, angle_rotate returns the target, so this is the signed yaw error wrapped to
// [-180, 180); speed builds only while it is under 45 degrees.
if(Mathf.Abs(RuntimeServices.UnboxSingle(cycle(RuntimeServices.InvokeBinaryOperator("op_Subtraction", cycle(angle_rotate(current_y, target_y, 180), -180, 180), cycle(current_y, -180, 180)), -180, 180))) < 45) {
ram_speed += 0.01f;
} else {
ram_speed -= 0.01f;
}
if(ram_speed < 0.8f) {
ram_speed= 0.8f;
} else {
if(ram_speed > 2.25f) {
ram_speed= 2.25f;
}
}
if(RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", distance_squared, 60))) {
animation.CrossFade("bear_attack");
} else {
animation.CrossFade("bear_run");
}
// Turn rate shrinks as speed grows: at 0.8 it is (55 to 69) × 1.45 degrees per second, and at the
// 2.25 cap the bear cannot turn.
transform.rotation= Quaternion.Euler(0, RuntimeServices.UnboxSingle(angle_rotate(current_y, target_y, (55 + UnityEngine.Random.Range(0, 15)) * (2.25f - ram_speed) * Time.deltaTime)), 0);
transform.Translate(UnityEngine.Vector3.forward * Time.deltaTime * 14 * ram_speed);
} else {
if(state == 9) {
UnityEngine.Debug.Log("avoid");
shake_timer= (int)(shake_timer - Time.deltaTime);
if(RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", distance_squared, 60))) {
animation.CrossFade("bear_attack");
} else {
animation.CrossFade("bear_run");
}
var old_rotation= transform.rotation;
transform.LookAt(((GameObject)threat).transform.position);
// Subtracting 180 from the facing yaw aims the bear directly away from the threat.
var flipped_y= (transform.rotation.eulerAngles.y - 180);
var away_rotation= transform.rotation;
var euler= away_rotation.eulerAngles;
euler.y = flipped_y;
away_rotation.eulerAngles= euler;
transform.rotation= away_rotation;
var target_y= transform.rotation.eulerAngles.y;
transform.rotation= old_rotation;
var current_y= transform.rotation.eulerAngles.y;
transform.rotation= Quaternion.Euler(0, RuntimeServices.UnboxSingle(angle_rotate(current_y, target_y, 90 * Time.deltaTime)), 0);
transform.Translate(UnityEngine.Vector3.forward * Time.deltaTime * 16);
// Past about 17.3 units (squared 300) the bear stops fleeing; a state 3 result starts running this
// same frame, because state 3 is tested after this chain.
if(RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", distance_squared, 300))) {
if(hp > 0) {
state= 10;
} else {
state= 3;
}
hp--;
animation.CrossFade("bear_shake");
}
}
 }
 }
 }
if(state == 3) {
var old_rotation= transform.rotation;
transform.LookAt(((GameObject)threat).transform.position);
var target_y= transform.rotation.eulerAngles.y;
transform.rotation= old_rotation;
var current_y= transform.rotation.eulerAngles.y;
// Same steering as the charge, but with a 65-degree window, a 2.5 speed cap and 90 degrees per
// second at full turn rate.
if(Mathf.Abs(RuntimeServices.UnboxSingle(cycle(RuntimeServices.InvokeBinaryOperator("op_Subtraction", cycle(angle_rotate(current_y, target_y, 180), -180, 180), cycle(current_y, -180, 180)), -180, 180))) < 65) {
ram_speed += 0.01f;
} else {
ram_speed -= 0.01f;
}
if(ram_speed < 0.8f) {
ram_speed= 0.8f;
} else {
if(ram_speed > 2.5f) {
ram_speed= 2.5f;
}
}
transform.rotation= Quaternion.Euler(0, RuntimeServices.UnboxSingle(angle_rotate(current_y, target_y, 90 * (2.5f - ram_speed) * Time.deltaTime)), 0);
transform.Translate(UnityEngine.Vector3.forward * Time.deltaTime * 12.8f * ram_speed);
death_charge_time -= Time.deltaTime;
if(death_charge_time <= 1) {
animation.CrossFade("bear_die");
} else {
animation.CrossFade("bear_run");
}
// Reached once, since state 6 ends this branch: reports event 13, counts the kill and drops three
// meat and three skin 5 units above the bear.
if(death_charge_time <= 0.1f) {
StartCoroutine(sendEventID(13));
state= 6;
PlayerPrefs.SetInt("bosskill",(PlayerPrefs.GetInt("bosskill") + 1));
Instantiate(meat, (transform.position + new UnityEngine.Vector3(0, 5, 0)), UnityEngine.Quaternion.identity);
Instantiate(skin, (transform.position + new UnityEngine.Vector3(0, 5, 0)), UnityEngine.Quaternion.identity);
Instantiate(meat, (transform.position + new UnityEngine.Vector3(0, 5, 0)), UnityEngine.Quaternion.identity);
Instantiate(skin, (transform.position + new UnityEngine.Vector3(0, 5, 0)), UnityEngine.Quaternion.identity);
Instantiate(meat, (transform.position + new UnityEngine.Vector3(0, 5, 0)), UnityEngine.Quaternion.identity);
Instantiate(skin, (transform.position + new UnityEngine.Vector3(0, 5, 0)), UnityEngine.Quaternion.identity);
}
}
if(state == 6) {
// As a trigger without a rigidbody, the body no longer collides physically.
gameObject.collider.isTrigger= true;
Destroy(rigidbody);
wait += Time.deltaTime;
}
// The cutscene follows the total kill count: 1, 2 and 4 have their own scenes, while 3 and any
// other count load cut5.
if(wait > 10) {
if(PlayerPrefs.GetInt("bosskill") == 1) {
Application.LoadLevel("cut2");
} else {
if(PlayerPrefs.GetInt("bosskill") == 2) {
Application.LoadLevel("cut3");
} else {
if(PlayerPrefs.GetInt("bosskill") == 4) {
Application.LoadLevel("cut4");
} else {
Application.LoadLevel("cut5");
}
}
}
}
 }
[Boo.Lang.DuckTyped()]
public new virtual object cycle ( object val , object min , object max ){
var range= Mathf.Round(RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Subtraction", max, min)));
var value= RuntimeServices.InvokeBinaryOperator("op_Modulus", RuntimeServices.InvokeBinaryOperator("op_Subtraction", val, min), range);
if(RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", value, 0))) {
value= RuntimeServices.InvokeBinaryOperator("op_Addition", value, range);
}
return RuntimeServices.InvokeBinaryOperator("op_Addition", value, min);
}
[Boo.Lang.DuckTyped()]
public new virtual object angle_rotate ( object angle , object target , object speed ){
var diff= cycle(RuntimeServices.InvokeBinaryOperator("op_Subtraction", target, angle), -180, 180);
return RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", diff, RuntimeServices.InvokeUnaryOperator("op_UnaryNegation", speed))) ? RuntimeServices.InvokeBinaryOperator("op_Subtraction", angle, speed) : (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", diff, speed)) ? RuntimeServices.InvokeBinaryOperator("op_Addition", angle, speed) : target);
 }
/// <summary>
/// Runs as a coroutine so the player's death can wait ten seconds before the reload.
/// </summary>
public virtual IEnumerator  OnCollisionEnter ( Collision other ){
if(other.gameObject.tag == "spear" && state != 6) {
state= 9;
// This copy of spear_parent, parented to the bear, is what state 10 later removes.
stuck_spear= (((Transform)(Instantiate(spear_parent, other.gameObject.transform.position, other.gameObject.transform.rotation))));
stuck_spear.parent= transform;
Destroy(other.gameObject);
}
if(other.gameObject.tag == "Player" && state != 6) {
Instantiate(rag_prefab, other.gameObject.transform.position, other.gameObject.transform.rotation);
// The first object tagged Player is removed, with a ragdoll left at its pose.
Destroy(GameObject.FindGameObjectWithTag("Player"));
yield return new WaitForSeconds(10);
die();
}
 }
/// <summary>
/// Flags a reload and returns to the scene for the stored room; rooms outside 0 to 3 load nothing.
/// </summary>
public virtual void  die (){
PlayerPrefs.SetInt("load",1);
if(PlayerPrefs.GetInt("room") == 0) {
Application.LoadLevel("Town");
} else {
if(PlayerPrefs.GetInt("room") == 1) {
Application.LoadLevel("test_scene");
} else {
if(PlayerPrefs.GetInt("room") == 2) {
Application.LoadLevel("bear_fight");
} else {
if(PlayerPrefs.GetInt("room") == 3) {
Application.LoadLevel("wooly_fight");
}
}
}
}
 }
public virtual GameObject FindClosestThreat (){
var closest_distance= Mathf.Infinity;
var player= GameObject.FindGameObjectWithTag("Player");
if(player == null) return null;
// Stores the squared distance to the player, overwriting the inspector value.
distance_to_guy= (player.transform.position - transform.position).sqrMagnitude;
var enemies= GameObject.FindGameObjectsWithTag("seal");
GameObject enemy= null;
var index= 0;
var length= enemies.Length;
for (;index <length; index++){
var offset= (enemies[index].transform.position - transform.position);
var cur_distance= offset.sqrMagnitude;
if(cur_distance < closest_distance) {
enemy= enemies[index];
closest_distance= cur_distance;
}
}
// The player is chosen unless a seal is closer by more than 100 squared units; with no seals the
// closest distance stays infinite, so the player is returned.
if(distance_to_guy < closest_distance + 100) {
return player;
} else {
return enemy;
}
 }
public virtual void  Main (){
}
}
