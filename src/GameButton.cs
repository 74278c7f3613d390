/*
 * Base for UI buttons: Awake caches the attached Button and Click plays shared feedback, which
 * TrySkinButton keeps by calling base.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameButton : MonoBehaviour 
{
    [HideInNormalInspector] public Button button;

    public virtual void Awake () 
    {
        button = GetComponent<Button>();
    }

	public virtual void Click() 
    {
        The.gameUI.ClickFeedback();
	}
}
