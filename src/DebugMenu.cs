/*
 * Debug panel that shows and changes the boss level, grants boss tokens and switches the language.
 * Each boss-level change reads Var.bossLevel back into the label.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

#pragma warning disable 108

public class DebugMenu : MonoBehaviour {

	public Text bossLevelText;

	enum Languages {
		English,
		Russian,
		German,
		French,
		Spanish,
		Italian,
		Portugese, 
		Japanese, 
		Chinese, 
		Korean
	}
	
	void OnEnable() {
		Refresh();
	}

	void Refresh() {
		bossLevelText.text = Var.bossLevel.ToString();
	}

	public void DecreaseBossLevel() {
		The.gameUI.ClickFeedback();
		Var.DecreaseBossLevel(1, decreaseMaxReached : true);
		Refresh();
	}

	public void IncreaseBossLevel() {
		The.gameUI.ClickFeedback();
		Var.IncreaseBossLevel(1);
		Refresh();
	}

	public void AddBossToken() {
		Var.currentTokens++;
		Var.SaveData();
	}

	public void AddManyBossTokens() {
		// Sets the count to one short of tokenGoal.
		Var.currentTokens = Var.tokenGoal - 1;
		Var.SaveData();
	}

	public void ChangeLanguage(int index) {
		Debug.LogError(index);
		// The index must follow the Languages order, so index 2 becomes "german". The active scene
		// is then reloaded.
		Localization.LocalizationManager.Instance.currentLanguage = ((Languages)index).ToString().ToLower();
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}
}
