/*
 * Drives one skin card in the shop grid. It marks the card when the player's current skin matches,
 * raises or lowers a highlight that pulls the card toward the camera and reorders its canvases,
 * and animates a zoom between the card's grid slot and the big skin card. Click either toggles the
 * highlight of an owned skin or opens the info page for an unowned one. The highlight and the zoom
 * each keep one coroutine handle, so a new request stops the running animation before it starts
 * another. Zooming in returns the card to origPosition, so that field must hold the card's grid
 * position before any zoom.
 */
using System.Collections;
using Rennotra.Math;
using UnityEngine;
using UnityEngine.UI;

public class ShopSmallCard : UIShipSkin
{
    [Header("Small card")]
    public RectTransform powerMaskRect;
    public GameObject selectedBackground;
    public UseSkinButton useButton;
    /// <summary>
    /// Shapes the zoom-in motion. Zooming out replaces it with a linear curve.
    /// </summary>
    public AnimationCurve zoomAnimationCurve = Curves.CreateSmoothCurve();

    private Coroutine zoomAnimationCoroutine;

    /// <summary>
    /// The raised state. ToggleHighlight checks it so the Open and Close animator triggers fire
    /// only on a real change.
    /// </summary>
    [HideInNormalInspector] public bool highlighted;
    /// <summary>
    /// Grid-slot local position that ResetTransform and the zoom-in animation return to.
    /// </summary>
    [HideInNormalInspector] public Vector3 origPosition;

    private Coroutine highlightToggleCoroutine;

    public override void Setup(ShipSkin newSkin, bool isBoss = false)
    {
        base.Setup(newSkin, isBoss);

        // Gives the use button this card and its skin so it can act on them.
        useButton.UiSkin = this;
        useButton.skin = newSkin;
    }

    public override void Refresh()
    {
        base.Refresh();
        if (selectedBackground)
        {
            // The card is matched to the player's current skin by name, not by reference.
            var selected = The.player.currentSkin.name == skin.name;

            selectedBackground.SetActive(selected);
            cardOutlineImage.enabled = !selected;

            // The selected card hides its outline and puts the power mask at y 0. Every other card
            // lifts the mask to y 10.4.
            if (selected)
            {
                powerMaskRect.anchoredPosition = new Vector2(0, 0);
            }
            else
            {
                powerMaskRect.anchoredPosition = new Vector2(0, 10.4f);
            }
        }
    }

    public void InfoButton()
    {
        The.gameUI.ClickFeedback(The.resources.sounds.shopInfoPopup);
        OpenInfoScreen();
    }

    public void ToggleHighlight(bool toggle)
    {
        // Stops a pending highlight or dehighlight sequence so its delayed steps cannot overwrite
        // the sorting orders and z that this call sets.
        if (highlightToggleCoroutine != null) StopCoroutine(highlightToggleCoroutine);

        if (toggle)
        {
            The.gameUI.shopMenu.DehighlightAllCards();

            if (!highlighted)
            {
                anim.SetTrigger("Open");
                highlightToggleCoroutine = StartCoroutine(HighlightSequence());
            }

            highlighted = true;

            // A z of -300 brings the raised card toward the camera. DehighlightSequence puts it
            // back at 0.
            var pos = transform.localPosition;
            pos.z = -300;
            transform.localPosition = pos;

            useButton.Refresh();

            // The power background is hidden while the card is raised. On lowering it returns only
            // if the skin has powers.
            if (powerBackground)
            {
                powerBackground.gameObject.SetActive(false);
            }
        }
        else
        {
            if (highlighted)
            {
                anim.SetTrigger("Close");
                highlightToggleCoroutine = StartCoroutine(DehighlightSequence());
            }

            highlighted = false;

            if (powerBackground && skin.HasPowers())
            {
                powerBackground.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Waits 0.2 s for the close animation, then drops the sorting orders back to 4 and 5 and
    /// resets z. The card stays drawn above its neighbours while it shrinks.
    /// </summary>
    IEnumerator DehighlightSequence()
    {
        yield return new WaitForSeconds(0.2f);
        canvas.sortingOrder = 4;
        frontLayerCanvas.sortingOrder = 5;

        var pos = transform.localPosition;
        pos.z = 0;
        transform.localPosition = pos;
    }

    /// <summary>
    /// Holds orders 7 and 8 for the first 0.2 s of the open animation, then settles on 5 and 6.
    /// That is still one above a resting card's 4 and 5.
    /// </summary>
    IEnumerator HighlightSequence()
    {
        canvas.sortingOrder = 7;
        frontLayerCanvas.sortingOrder = 8;
        yield return new WaitForSeconds(0.2f);
        canvas.sortingOrder = 5;
        frontLayerCanvas.sortingOrder = 6;
    }

    /// <summary>
    /// A skin counts as owned when its name is in Var.boughtShips. An unowned skin opens the info
    /// screen, with a sound chosen by CanBeBought.
    /// </summary>
    public override void Click()
    {
        if (Var.boughtShips.Contains(skin.name))
        {
            ToggleHighlight(!highlighted);
            Audio.PlayClip(The.resources.sounds.shopClick);
        }
        else
        {
            OpenInfoScreen();
            Audio.PlayClip(CanBeBought ? The.resources.sounds.shopInfoPopup : The.resources.sounds.shopNotEnoughCurrency);
        }
    }

    /// <summary>
    /// Snaps the card to its grid layout: top-left pivot, unit scale, origPosition, full alpha and
    /// interactable. This is the same end state the zoom-in animation targets.
    /// </summary>
    public void ResetTransform()
    {
        ((RectTransform)transform).pivot = new Vector2(0f, 1f);
        transform.localScale = Vector3.one;
        transform.localPosition = origPosition;
        canvasGroup.alpha = 1f;
        canvasGroup.interactable = true;
    }

    public void ZoomOut()
    {
        ZoomAnim(true);
    }

    public void ZoomIn()
    {
        ZoomAnim(false);
    }

    /// <summary>
    /// Coroutines cannot run on an inactive object. An inactive card therefore jumps to its grid
    /// layout instead, even when asked to zoom out.
    /// </summary>
    private void ZoomAnim(bool zoomOut)
    {
        if (gameObject.activeSelf)
        {
            if (zoomAnimationCoroutine != null) StopCoroutine(zoomAnimationCoroutine);

            zoomAnimationCoroutine = StartCoroutine(ZoomAnimation(zoomOut));
        }
        else
        {
            ResetTransform();
        }
    }

    /// <summary>
    /// Interpolates scale, pivot, position and alpha from their current values toward the targets
    /// each frame until t reaches 1. The card is not interactable while this runs. Only zoom-in
    /// restores interactivity, through ResetTransform at the end.
    /// </summary>
    IEnumerator ZoomAnimation(bool zoomOut)
    {
        anim.SetTrigger("Normal");

        var rect = (RectTransform)transform;

        var oldScale = transform.localScale;
        var oldPosition = transform.localPosition;
        var oldPivot = rect.pivot;
        var oldAlpha = canvasGroup.alpha;

        var targetScale = Vector3.one;
        var targetPosition = origPosition;
        var targetPivot = new Vector2(0f, 1f);
        var targetAlpha = 1f;

        var curve = zoomAnimationCurve;

        // t grows by deltaTime times this speed. A speed of 3 takes about 0.33 s and a speed of 5
        // about 0.2 s.
        var animSpeed = 3f;

        float t = 0;

        canvasGroup.interactable = false;

        if (zoomOut)
        {
            targetAlpha = 0f;

            // Zooming out works in world space because its target is the big card's world
            // position. Zooming in stays in local space.
            oldPosition = transform.position;
            targetScale *= 2;
            targetPosition = The.gameUI.shopMenu.bigSkinCard.transform.position;
            targetPivot = new Vector2(0.5f, 0.5f);

            animSpeed = 5;

            curve = Curves.CreateLinearCurve();

            // The big card is hidden now and shown again once t passes 0.4, so it appears partway
            // through the fly-over.
            The.gameUI.shopMenu.bigSkinCard.gameObject.SetActive(false);
        }

        while (t < 1)
        {
            t += Time.deltaTime * animSpeed;

            var curveValue = curve.Evaluate(t);

            // LerpUnclamped lets a curve that overshoots 1 push the scale, pivot and position past
            // their targets.
            transform.localScale = Vector3.LerpUnclamped(oldScale, targetScale, curveValue);

            rect.pivot = Vector2.LerpUnclamped(oldPivot, targetPivot, curveValue);
            // Alpha uses raw t times 1.5 and is clamped, so the fade ends at about t 0.67. For
            // example, when fading out at t 0.4 the alpha is 1 - 0.6 = 0.4.
            canvasGroup.alpha = Mathf.Lerp(oldAlpha, targetAlpha, t * 1.5f);

            if (zoomOut)
            {
                transform.position = Vector3.LerpUnclamped(oldPosition, targetPosition, curveValue);

                if (t > 0.4f && !The.gameUI.shopMenu.bigSkinCard.gameObject.activeSelf)
                {
                    The.gameUI.shopMenu.bigSkinCard.gameObject.SetActive(true);
                }
            }
            else
            {
                transform.localPosition = Vector3.LerpUnclamped(oldPosition, targetPosition, curveValue);
            }

            yield return null;
        }

        // The last step can leave t above 1, so zoom-in finishes by snapping to exact values. A
        // zoomed-out card stays doubled, transparent and non-interactable until it is zoomed back
        // in.
        if (!zoomOut) ResetTransform();
    }

    private void OpenInfoScreen()
    {
        The.gameUI.shopMenu.DehighlightAllCards();
        // The shop menu gets this skin and card before OpenInfoPage runs, so the page can read
        // them.
        The.gameUI.shopMenu.currentSkin = skin;
        The.gameUI.shopMenu.currentUISkin = this;
        The.gameUI.shopMenu.OpenInfoPage();
        ZoomOut();
        ToggleHighlight(false);
    }
}
