/*
 * Fades a full-screen GUI texture to clear at scene start and to white when a year ends. Time
 * advances by time_factor per second, so 0.02 gives 50-second years; then, if backpack.meat
 * exceeds food_for_winter, it is paid and the static year rises, and the fade to white always
 * begins.
 */
using System;
using UnityEngine;
[Serializable]
public class screen_fade_script : MonoBehaviour{
public float fadeSpeed= 1.5f;
public bool sceneStarting= true;
public bool sceneEnding= false;
public int food_for_winter= 10;
public float time_factor= 0.02f;
private float deltaT= 0.0f;
[NonSerialized]
public static int year= 1;
[NonSerialized]
public static int lifetime= 1;
public virtual void  Awake (){
guiTexture.pixelInset= new Rect(0, 0, Screen.width, Screen.height);
 }
public virtual void  Update (){
if(sceneStarting) {
StartScene();
}
if(sceneEnding) {
EndScene();
}
deltaT += Time.deltaTime * time_factor;
if(deltaT > 1f) {
if(backpack.meat > food_for_winter) {
backpack.meat -= food_for_winter;
deltaT= 0;
year += 1;
}
sceneEnding= true;
deltaT= 0;
}
 }
public virtual void  FadeToClear (){
guiTexture.color= Color.Lerp(guiTexture.color, Color.clear, fadeSpeed * Time.deltaTime);
 }
public virtual void  FadeToWhite (){
guiTexture.color= Color.Lerp(guiTexture.color, Color.white, fadeSpeed * Time.deltaTime);
 }
public virtual void  StartScene (){
FadeToClear();
if(guiTexture.color.a < 0.1f) {
guiTexture.color= Color.clear;
sceneStarting= false;
}
 }
public virtual void  EndScene (){
guiTexture.enabled= true;
FadeToWhite();
// Once nearly white, the flags switch so the next frames fade back to clear.
if(guiTexture.color.a > 0.9f) {
sceneStarting= true;
sceneEnding= false;
}
 }
public virtual void  Main (){
}
}
