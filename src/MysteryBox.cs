/*
 * Lucky find pickup that replaces the base Collect, counting finds outside boss races and flagging
 * that a mystery box was collected.
 */
using UnityEngine;

public class MysteryBox : Item
{
    public override void Collect()
    {
        if (Var.currentBoss == null)
            Var.luckyFindCount++;
        Var.luckyFindCountTotal++;
        Var.mysteryBoxCollected = true;
        Audio.PlayClip(The.resources.sounds.luckyFindCollect);
        GameEffect mysteryBoxCollect = Instantiate(collectEffect, The.player.transform.position, Quaternion.identity);
        // Parented so the effect follows the player.
        mysteryBoxCollect.transform.SetParent(The.player.transform);
        Destroy(gameObject);
    }
}
