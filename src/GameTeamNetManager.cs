/*
 * Manager that stores itself in the static Inst during Awake, before the base Awake runs.
 */
using UnityEngine;
using LightNet;

public class GameTeamNetManager : LightNetManager<GameTeamNetBehaviour>
{
	public static GameTeamNetManager Inst;

	void Awake()
	{
		Inst = this;
		base.Awake();
	}
}
