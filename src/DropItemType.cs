/*
 * Lists the kinds of item a drop can contain, from gold to special.
 */
using UnityEngine;
using GameMessages;

public enum DropItemType
{
	Gold,
	Diamond,
	Skin,
	SkinPiece,
	UniversalDebris,
	Raffle,
	Special,
}
