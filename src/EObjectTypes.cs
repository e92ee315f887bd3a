/*
 * Names world object kinds such as bushes, rocks, snow and water; zero is None and values run to
 * sixteen.
 */
using System;
using Boo.Lang.Runtime;
[Serializable]
public enum EObjectTypes
{
	None = 0,
	BushDead = 1,
	BushLive = 2,
	Ice = 3,
	IceFloe = 4,
	Igloo = 5,
	Rocks1 = 6,
	Rocks2 = 7,
	Rocks3 = 8,
	Rocks4 = 9,
	Snow = 10,
	Snow1 = 11,
	Snow2 = 12,
	Water = 13,
	Cave = 14,
	FoodBush = 15,
	Mound = 16,
}
