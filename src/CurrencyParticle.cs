/*
 * Animates one currency icon from where it spawns toward a target transform, then destroys itself.
 * Start records the spawn point and starts a coroutine that moves targetInterpolation along
 * targetCurve and scale along scaleCurve. Meanwhile LateUpdate drifts the spawn point by a damped
 * velocity and blends it toward the target by that interpolation. When the curve ends, Kill plays
 * feedback and flashes the matching currency counter if addsScore is set.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using IosTapticFeedback;
using System.Collections;

#pragma warning disable 108

public class CurrencyParticle : MonoBehaviour {

	internal bool pauseBeforeMovement = true;
	internal bool addsScore = true;
	internal bool useVelocity = true;
	internal float targetSpeed = 2.5f;
	public CurrencyType type;
	public Transform target;
	public AnimationCurve targetCurve;
	public AnimationCurve scaleCurve;
	public Image image;
	public Image shadowImage;
	public Canvas canvas;
	internal Vector3 velocity;
	internal float targetInterpolation;

	Vector3 position;

	void Start() {
		position = transform.position;
		StartCoroutine(MoveToTargetSequence());
	}

	void LateUpdate() {

		if(useVelocity) {
			velocity.y -= 10f * Time.deltaTime;
			velocity.x -= 3f * Time.deltaTime;
			// Damping removes five times deltaTime of the velocity each frame, so at a deltaTime
			// of 0.02 the velocity keeps 90% of itself.
			velocity = velocity - (velocity * Time.deltaTime * 5f);
			position += velocity * Time.deltaTime;
		}

		// At interpolation 0 the icon sits at the drifting point, and at 1 it sits on the target.
		transform.position = Vector3.Lerp(position, target.position, targetInterpolation);

		if(The.gameUI.fading) {
			image.color = new Color(1f, 1f, 1f, 1f - The.gameUI.fadeImage.color.a);
		}
		canvas.sortingOrder = 5 + (int)Mathf.Abs(transform.localPosition.z);

		if(shadowImage) {
			float offset = transform.localPosition.z * 0.003f;
			// The shadow is pushed further out the deeper the icon's local z, and stays at the
			// parent's depth.
			shadowImage.transform.position = new Vector3(transform.position.x + (offset * 0.3f), transform.position.y + offset, transform.parent.position.z);
			shadowImage.color = new Color(0, 0, 0, (0.5f - (Mathf.Abs(transform.localPosition.z) * 0.001f * image.color.a)) * 0.2f);
		}
	}

	public void Refresh() {
		switch(type) {
			case CurrencyType.Primary : image.sprite = The.gameUI.activeCoinSprite; break;
			case CurrencyType.Secondary : image.sprite = The.gameUI.activeGemSprite; break;
		}
		shadowImage.sprite = image.sprite;
	}

	IEnumerator MoveToTargetSequence() {

		if(pauseBeforeMovement) {
			yield return new WaitForSecondsRealtime(Random.Range(0.3f, 0.75f));
		}

		float t = 0f;
		while(t < 1) {

			targetInterpolation = targetCurve.Evaluate(t);
			transform.localScale = Vector3.one * scaleCurve.Evaluate(t);

			// At a targetSpeed of 2.5 the loop takes about 0.4 seconds of scaled time, unlike the
			// unscaled pause before it.
			t += Time.deltaTime * targetSpeed;
			yield return null;
		}

		// Kill when close to target
		Kill();
	}

	void Kill() {

		if(addsScore) {
			Audio.PlayClip(The.resources.sounds.coinCount);
			Vibration.Impact(ImpactFeedback.Light);
			
			switch(type) {
				case CurrencyType.Primary : The.gameUI.primaryCurrencyAnimator.SetTrigger("Flash"); break;
				case CurrencyType.Secondary : The.gameUI.secondaryCurrencyAnimator.SetTrigger("Flash"); break;
			}
		}

		Destroy(gameObject);
	}
}
