/*
 * World kinds stored as a byte: random, flat or saved.
 */
using System;

public enum MapType : byte
{
	Random,
	Flat,
	Saved
}
