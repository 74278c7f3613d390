/*
 * Coin and gem pickups that credit the player when touched or pulled in. Start adds each instance
 * to the game logic's coin list and OnDestroy removes it. If a coin is destroyed without Collect
 * having run while it is still active, allCoinsCollected is cleared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CurrencyItem : Item
{
    public CurrencyType type;

    /// <summary>
    /// Primary payout per pickup; Collect lowers it to 1 when the earning level is 1.
    /// </summary>
    private int amount = 3;
    private bool collected;
    private Coroutine distanceCollectingCoroutine;

    void Start ()
    {
        The.gameLogic.generatedCoins.Add(this);
    }

    public override void Collect ()
    {
        collected = true;
        Vibration.Impact(IosTapticFeedback.ImpactFeedback.Light);
        
        if (Var.earningLevel == 1)
            amount = 1;

        switch (type)
        {
            case CurrencyType.Primary:
                The.player.CollectCurrency(amount, type);
                Audio.PlayClip(The.resources.sounds.coinCollect);
                break;
            // Secondary currency always credits 1, ignoring amount.
            case CurrencyType.Secondary:
                The.player.CollectCurrency(1, type);
                Audio.PlayClip(The.resources.sounds.gemCollect);
                break;
        }

        if (distanceCollectingCoroutine != null)
            StopCoroutine(distanceCollectingCoroutine);

        base.Collect();
    }

    public void DistanceCollect()
    {
        // The flag also stops Item.FixedUpdate from collecting by proximity, so the coin is
        // collected only when the pull finishes.
        if (distanceCollecting)
            return;

        distanceCollecting = true;

        if (distanceCollectingCoroutine != null)
            StopCoroutine(distanceCollectingCoroutine);

        distanceCollectingCoroutine = StartCoroutine(DistanceCollecting());
    }

    IEnumerator DistanceCollecting()
    {
        float t = 0f;
        Vector3 origPos = this.transform.position;

        while (t < 1f)
        {
            // At 5 per second the pull lasts about 0.2 s, and each frame it re-aims at the
            // player's current position.
            t += Time.deltaTime * 5f;
            this.transform.position = Vector3.Lerp(origPos, The.player.transform.position, t);
            yield return null;
        }
        Collect();
    }

    void OnDestroy ()
    {
        The.gameLogic.generatedCoins.Remove(this);

        if (!collected && gameObject.activeInHierarchy)
        {
            The.gameLogic.allCoinsCollected = false;
            Debug.Log("Coin not collected! Pos: " + transform.position);
        }
    }
}
