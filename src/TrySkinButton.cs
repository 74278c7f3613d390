/*
 * Plays the base click feedback, then asks game logic to try the assigned skin; with no skin it
 * stops after the feedback.
 */
using UnityEngine;

public class TrySkinButton : GameButton
{
	[HideInNormalInspector] public ShipSkin skin;

	public override void Click()
	{
        base.Click();

        if (!this.skin)
            return;

        The.gameLogic.TryBoat (this.skin);
	}
}
