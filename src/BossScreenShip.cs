/*
 * Sets the ship's "Enabled" animator flag when Var.availableFreeRaces exceeds its id. Disabling it
 * plays a burn sound and fires the "Use" trigger.
 */
using UnityEngine;
using Rennotra.Math;

public class BossScreenShip : MonoBehaviour 
{
	public Animator anim;

	[HideInInspector] public int id;

	bool enabledObj;

	public void OnEnable () 
	{
		anim.SetBool ("Enabled", (Var.availableFreeRaces > id));
	}

	public void EnableShip () 
	{
		// The enabledObj guard turns repeated calls into no-ops, so the sound plays only on a real
		// change.
		if (enabledObj) return;
		enabledObj = true;
		Refresh();
	}

	public void DisableShip () {
		if (!enabledObj) return;
		enabledObj = false;
		Refresh();
	}

	public void Refresh () 
	{
		anim.SetBool ("Enabled", (Var.availableFreeRaces > id));
		if (!enabledObj) {
			Audio.PlayClip (The.resources.sounds.burnGasCan, 1, false);
			anim.SetTrigger ("Use");
		}
	}
}
