/*
 * Shows the text version of the watch-ad button when it is assigned, and otherwise shows the icon,
 * which is hidden first.
 */
using UnityEngine;

#pragma warning disable 108

public class WatchAdButton : MonoBehaviour {

	public RectTransform watchAdWithText;
	public RectTransform watchAdIcon;

	void Start() {

		if(watchAdIcon) {
			watchAdIcon.gameObject.SetActive(false);
		}

		if(watchAdWithText) {
			watchAdWithText.gameObject.SetActive(true);
		}
		else if(watchAdIcon) {
			watchAdIcon.gameObject.SetActive(true);
		}
	}
}
