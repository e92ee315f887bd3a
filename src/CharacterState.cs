/*
 * Lists the character movement states, with explicit values from zero through four.
 */
using System;
using Boo.Lang.Runtime;
[Serializable]
public enum CharacterState
{
	Idle = 0,
	Walking = 1,
	Trotting = 2,
	Running = 3,
	Jumping = 4,
}
