/*
 * Holds one store offer's settings as an asset made from the editor's Create menu, and reports the
 * offer unavailable once its skin's name is already in Var.boughtShips.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Offer data")]
public class OfferData : ScriptableObject
{
    [Header("Ids")]
    public string purchaseIdAndroid;
    public string purchaseIdIos;
    [Header("Currency")]
    public int coins;
    public int gems;
    [Header("Other")]
    public bool removeAds;
    public ShipSkin skin;

    public bool consumable;
    public StoreCard.ButtonType buttonType;
    public bool timedOffer;
    public float offerWaitTimeHours = 4;

    public bool IsAvailable()
    {
        // With no skin set, the offer never counts as owned, so it always stays available.
        if (skin != null && Var.boughtShips.Contains(skin.name))
        {
            return false;
        }
        else
        {
            return true;
        }
    }
}
