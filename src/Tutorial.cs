/*
 * Runs the first-play tutorial from the player's z and x position each frame. A hold hand and text
 * appear at the start and fade on the first action input. A turn line points right until z 150,
 * then left until z 330, and a second hold hand appears past z 400. EnableJumpTutorial eases time
 * scale to zero and shows the flip prompt; releasing input after that eases it back through
 * DisableJumpTutorial. Start and Update do nothing once Var.tutorialCompleted is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rennotra.Math;

public class Tutorial : MonoBehaviour {
	public Animator tutorialHandHold;
	public Animator flipTutorialAnimator;

	public Text tutorialText;
	public GameObject tutorialObject;

	public TrackPiece tutorialPieceLeft;
	public TrackPiece tutorialPieceRight;
	public TrackPiece tutorialCoinsL;
	public TrackPiece tutorialCoinsR;
	public TrackPiece tutorialJump;
	public TrackPiece tutorialJump2;
	public TrackPiece tutorialRamps;
	public TrackPiece tutorialObstacle;

	public Animator TutorialLine;

	public CanvasGroup tutorialComplete;

	CanvasGroup tutorialTextCanvas;

	public int jumpsFailed = 3;

	bool shouldShowGradient = true;

	bool holdToSpeedActive = true;
	string switchText = "";

	bool passedFirstObstacle;
	bool passedSecondObstacle;

	bool holdToFlipShown = false;

	bool tutorialHandEnabled;

	float lineTutorialHideTimer;
	bool turningTutorialEnabled;

	internal int jumpsCleared;
    internal List<TrackPiece> tutorialWaves;

	/// <summary>
	/// Registers this instance in The.tutorial and resets jumpsFailed to 3, whatever the inspector
	/// holds.
	/// </summary>
	void Awake () {
		The.tutorial = this;
		jumpsFailed = 3;
	}

	void Start () {
		// When the tutorial is already done, its UI stays inactive and no setup runs, so
		// tutorialTextCanvas is never assigned.
		tutorialObject.SetActive(!Var.tutorialCompleted);
		if (Var.tutorialCompleted) return;

		tutorialTextCanvas = tutorialText.GetComponent<CanvasGroup>();

		The.gameUI.HideCurrency();

		flipTutorialAnimator.gameObject.SetActive(false);
		tutorialHandHold.gameObject.SetActive(false);

		TutorialLine.gameObject.SetActive(false);

		ShowHoldHand();
		ShowTutorialText();
	}

	/// <summary>
	/// Gives a checkpoint z: the player's current z below 440, otherwise the start of its band. For
	/// example, z 500 gives 440, z 700 gives 580 and z 900 gives 810.
	/// </summary>
	public float GetResetPoint () 
	{
		float dist = The.player.transform.position.z;
		if (dist < 440) {
			return The.player.transform.position.z;
		} else if (dist < 600) {
			return 440;
		} else if (dist < 820) {
			return 580;
		} else {
			return 810;
		}
	}

	void Update () {
		if (Var.tutorialCompleted)
			return;

		// The first action input fades the start text once. The hand is force-hidden on every
		// frame that input is held.
		if (The.player.ActionInput()) {
			if (holdToSpeedActive) {
				holdToSpeedActive = false;
				StartCoroutine(HideTutorialText());
			}
			HideHoldHand(true);
		}

		if (lineTutorialHideTimer > 0) lineTutorialHideTimer -= Time.deltaTime;

		// shouldShowGradient is false only after the slow-down has finished, so releasing input
		// then restores time. DisableJumpTutorial sets the flag back to true, so this runs once
		// per prompt.
		if (!shouldShowGradient && !The.player.ActionInput()) {
			DisableJumpTutorial();
		}

		// The stages run in order; each flag flips once z passes the end of its stage, and after
		// both only the hide remains.
		if (!passedFirstObstacle) {

			if (The.player.transform.position.z > 40) {
				// Past z 40, the line points right while x is below 2 and hides once x is above 2;
				// at exactly 2 neither branch runs.
				if (The.player.transform.position.x < 2) {
					lineTutorialHideTimer = 0.5f;
					ShowLine(1);
				} else if (The.player.transform.position.x > 2) {
					HideLine();
				}
			}

			if (The.player.transform.position.z > 150) {
				passedFirstObstacle = true;
				HideLine();
			}

		} else if (!passedSecondObstacle) {

			// Before z 330, the line points left while the player is right of x -2.
			if (The.player.transform.position.z < 330) {
				if (The.player.transform.position.x > -2) {
					lineTutorialHideTimer = 0.5f;
					ShowLine(-1);
				} else if (The.player.transform.position.x < -2) {
					HideLine();
				}
			}

			if (The.player.transform.position.z > 330) {
				passedSecondObstacle = true;
				HideLine();
			}

		} else if (passedFirstObstacle && passedSecondObstacle) {

			HideLine();
		
		}

		// The second hold hand appears once, the first time the player passes z 400.
		if (The.player.transform.position.z > 400 && !holdToFlipShown) {
			holdToFlipShown = true;
			ShowHoldHand();
		}

		// Queued text replaces the prompt only after the hold-to-speed stage ends, and is cleared
		// so it is applied once.
		if (!holdToSpeedActive && switchText != "") {
			tutorialText.text = switchText;
			switchText = "";
		}
	}

	public void ShowTutorialText () {
		holdToSpeedActive = true;
		tutorialText.gameObject.SetActive (true);
		tutorialTextCanvas.alpha = 1;
	}

	/// <summary>
	/// Uses unscaled time, so the fade still runs while time scale is zero. An already inactive
	/// text is left untouched.
	/// </summary>
	IEnumerator HideTutorialText () {
		if (tutorialText.gameObject.activeSelf) {
			float t = 0;
			while (t < 1) {
				// Progress gains twice the unscaled frame time, so the fade lasts half a second;
				// at 60 fps about 30 frames.
				t += Time.unscaledDeltaTime * 2;
				tutorialTextCanvas.alpha = 1 - t;
				yield return null;
			}

			tutorialText.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Activates the line object on first use. Each call then makes it visible and fires a trigger:
	/// dir -1 fires Left and any other value fires Right.
	/// </summary>
	void ShowLine (int dir) {
		if (!TutorialLine.gameObject.activeSelf) {
			turningTutorialEnabled = true;
			TutorialLine.gameObject.SetActive(true);
		}

		TutorialLine.SetBool("Visible", true);

		if (dir == -1) TutorialLine.SetTrigger("Left");
		else TutorialLine.SetTrigger("Right");
	}

	void HideLine () {
		turningTutorialEnabled = false;
		TutorialLine.SetBool("Visible", false);
	}

	/// <summary>
	/// Starts a slow-down only while shouldShowGradient is true. That flag is false from the end of
	/// a slow-down until DisableJumpTutorial runs.
	/// </summary>
	public void EnableJumpTutorial () {
		jumpsFailed = 0;
		
		if (shouldShowGradient) {

			HideHoldHand (true);
			HideLine ();
			flipTutorialAnimator.gameObject.SetActive (true);
			StartCoroutine(EnableJumpTutorialSequence());
		}
	}

	public void DisableJumpTutorial () {
		shouldShowGradient = true;
		flipTutorialAnimator.SetTrigger("Disable");
		StartCoroutine(DisableJumpTutorialSequence());
	}

	IEnumerator EnableJumpTutorialSequence () {
		float t = 0;
		AnimationCurve curve = Curves.CreateSmoothCurve();
		while (t < 1) {
			t += Time.unscaledDeltaTime * 2;
			// The curve eases the weight. At weight 1 the time scale reaches 0, freezing
			// scaled-time gameplay while this loop keeps advancing on unscaled time.
			Time.timeScale = Mathf.Lerp(1, 0, curve.Evaluate(t));
			yield return null;
		}
		// Only after the freeze completes can Update's release check call DisableJumpTutorial.
		shouldShowGradient = false;
	}

	/// <summary>
	/// Mirrors the enable sequence, raising time scale from 0 to 1 over half a second. It then
	/// deactivates the flip prompt, which has already received its Disable trigger.
	/// </summary>
	IEnumerator DisableJumpTutorialSequence () {
		float t = 0;
		AnimationCurve curve = Curves.CreateSmoothCurve();
		while (t < 1) {
			t += Time.unscaledDeltaTime * 2;
			Time.timeScale = Mathf.Lerp(0, 1, curve.Evaluate(t));
			yield return null;
		}

		flipTutorialAnimator.gameObject.SetActive(false);
	}

	public void ShowHoldHand () {
		if (tutorialHandEnabled) return;
		tutorialHandEnabled = true;
		tutorialHandHold.gameObject.SetActive(true);
	}

	/// <summary>
	/// forceHide fires Disable even when the hand is already marked hidden, as Update does on each
	/// input frame.
	/// </summary>
	public void HideHoldHand (bool forceHide = false) {
		if (!tutorialHandEnabled && !forceHide) return;
		tutorialHandEnabled = false;
		tutorialHandHold.SetTrigger("Disable");
	}
}
