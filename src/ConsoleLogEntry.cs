/*
 * Displays one console row. On enable it hides the flash overlay and shows the background only at
 * odd sibling positions, which stripes alternate rows. FlashSequence runs as a coroutine and fades
 * the overlay from 0.9 alpha to clear.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConsoleLogEntry : MonoBehaviour
{
    public int index = 0;
    public Text textField;
    public Image background;
    public Image flashImage;

    void OnEnable()
    {
        flashImage.gameObject.SetActive(false);
        background.gameObject.SetActive(Rennotra.Math.Math.IsOdd(transform.GetSiblingIndex()));
    }

    public System.Collections.IEnumerator FlashSequence()
    {
        flashImage.gameObject.SetActive(true);

        float t = 0;
        while (t < 1)
        {
            // Multiplying by 5 makes the flash last about 0.2 s. Using unscaled time keeps it
            // running while Time.timeScale is 0.
            t += Time.unscaledDeltaTime * 5;
            flashImage.color = Color.Lerp(new Color(1, 1, 1, 0.9f), new Color(1, 1, 1, 0), t);
            yield return null;
        }

        flashImage.gameObject.SetActive(false);
    }
}
