/*
 * Handles promotion SDK callbacks: stores and saves the consent result, starts ads once with that
 * consent, and freezes time while a promotion is on screen. Freezing and the fade overlay are
 * undone when the promotion closes.
 */
using UnityEngine;
using Ketchapp;
using Heyzap;

public class KetchappPromotionController : KetchappCallbackBehaviour
{

    public override void OnGDPRResult(KetchappPromo.OnGDPRResultArgs args)
    {
        Debug.Log("KetchappPromotionController > OnGDPRResult: " + args.HasBeenAccepted);

        Var.ketchappGdprOptIn = args.HasBeenAccepted;
        Var.SaveData();

        // Only the first consent result starts ads; later results are saved but not passed on
        // again.
        if (!Var.adsInit)
        {
            Debug.Log("KetchappPromotionController > OnGDPRResult: adsinit");
            HeyzapAds.SetGdprConsent(Var.ketchappGdprOptIn);
            Ads.StartAds();
            Var.adsInit = true;
        }
    }

    public override void OnPromotionLoadResult(KetchappPromo.OnPromotionResultArgs args)
    {
        if(args.PromotionResult == KetchappPromo.OnPromotionResultArgs.PromotionResultEnum.Success || args.PromotionResult == KetchappPromo.OnPromotionResultArgs.PromotionResultEnum.AlreadyLoading)
        {
            // Also freezes time when the load is already in progress.
            Time.timeScale = 0;
            The.gameUI.ketchappFade.SetActive(true); //hide the UI
        }
    }

    public override void OnPromotionClosed()
    {
        Time.timeScale = 1;
        The.gameUI.ketchappFade.SetActive(false); //show back the UI
    }
}
