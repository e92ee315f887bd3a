/*
 * Lists behaviour states as lowercase names, with explicit values zero through six.
 */
using System;
using Boo.Lang.Runtime;
[Serializable]
public enum states
{
	follow = 0,
	idle = 1,
	move_to_point = 2,
	return_to_man = 3,
	run_away = 4,
	pick_up = 5,
	bark = 6,
}
