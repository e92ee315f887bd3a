/*
 * Names the biome kinds, with explicit values from zero through seven.
 */
using System;
using Boo.Lang.Runtime;
[Serializable]
public enum EBiomeTypes
{
	Blizzard = 0,
	DeepSnow = 1,
	FrozenLakeRiver = 2,
	Glacier = 3,
	Rocky = 4,
	Sea = 5,
	Tundra = 6,
	Village = 7,
}
