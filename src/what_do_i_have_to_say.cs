/*
 * A component holding one public string, with no behaviour of its own.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;
[Serializable]
public class what_do_i_have_to_say : MonoBehaviour
{
	public string i_say = "testttt";
}
