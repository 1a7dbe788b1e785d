/*
 * Behaviour that registers itself with GameTeamNetManager.Inst during its Awake, when that
 * instance exists.
 */
using UnityEngine;
using LightNet;

public class GameTeamNetBehaviour : LightNetBehaviour
{
	protected virtual void Awake()
	{
		// If the manager has not yet run its own Awake, Inst is still null and this behaviour is
		// not registered.
		if (GameTeamNetManager.Inst != null)
		{
			GameTeamNetManager.Inst.AddListener(this);
		}
	}
}
