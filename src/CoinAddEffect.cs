/*
 * Feeds the player's world position into the WorldToCanvasRect target; this class itself never
 * reads the animator, label, icon or fade group.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinAddEffect : GameEffect
{
    public Animator anim;
    public WorldToCanvasRect worldToCanvasRect;
    public Text text;
    public Image icon;
    public CanvasGroup canvasGroup;

    public void FixedUpdate()
    {
        worldToCanvasRect.vectorTarget = The.player.transform.position;
    }
}
