/*
 * Shows a boat power's description and icon. SetPower stores the power and redraws it; Refresh
 * does nothing without a power and takes the icon of the first resource entry whose power type
 * matches.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerDescription : MonoBehaviour
{

    internal BoatPower power;
    public Text descriptionText;
    public Image icon;

    public void SetPower(BoatPower newPower)
    {
        power = newPower;
        Refresh();
    }

    public void Refresh()
    {
        if(power == null)
        {
            return;
        }
        if (descriptionText)
        {
            descriptionText.text = power.GetDescription();
        }
        if (icon)
        {
            foreach (ResourceManager.BoatPowerDetails p in The.resources.powers)
            {
                if (p.powerType == power.type)
                {
                    icon.sprite = p.icon;
                    return;
                }
            }
        }
    }
}
