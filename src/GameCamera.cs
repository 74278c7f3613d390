/*
 * Camera that follows the player: each physics step it picks target rotation, offset and distance
 * from the game state, eases its current values toward them, then sits `distance` units behind the
 * eased follow point along its rotation. During gameplay the followed z is clamped by a rising
 * back limit and by the smallest lock point. Boost levels show one of three particle objects for a
 * second and briefly widen the field of view; each of these runs in at most one coroutine at a
 * time. Awake registers the instance in `The.gameCamera` and sets `cam`, which Start and every
 * later method read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Rennotra.UI;
using UnityEngine;
using UnityEngine.Serialization;

public class GameCamera : MonoBehaviour
{
    public float horizonDistance = 5f;

    public GameEffect levelUpEffect;
    public GameEffect challengeCompleteEffect;
    public GameEffect finishlineEffect;

    public AnimationCurve speedUpCurve;
    public Transform boostEffect1;
    public Transform boostEffect2;
    public Transform boostEffect3;

    internal Camera cam;
    private List<float> lockPoints;
    /// <summary>
    /// Back limit for the followed z in gameplay; it only ever rises from -50.
    /// </summary>
    private float maxBackPoint = -50f;

    internal float origFov;
    internal Vector3 position;
    internal Vector3 targetPosition;
    internal Vector3 target;
    internal Vector3 offset;
    internal Vector3 offsetTarget;
    internal Quaternion rotation;
    internal Quaternion targetRotation;
    internal float distance = 10f;
    internal float targetDistance = 10f;
    internal float targetSpeed = 18f;

    bool fovZoom;
    Coroutine zoomFovCoroutine;
    Coroutine boostParticleCoroutine;
    float defaultFov;

    private void Awake()
    {
        The.gameCamera = this;
        lockPoints = new List<float>();
        // 0.5625 is a 9:16 portrait ratio. For 1080x2400 (ratio 0.45) the local shift is y =
        // 0.1125*1.75 ≈ 0.197 and z = -0.1125*3.5 ≈ -0.394, so narrower screens raise the camera
        // and pull it back.
        float targetRatio = 0.5625f;
        float ratio = Screen.width / (float)Screen.height;
        Vector3 adjust = transform.TransformDirection(
            new Vector3(0f, (targetRatio - ratio) * 1.75f, (ratio - targetRatio) * 3.5f));
        transform.position += adjust;
        EnableBoostEffect(0);
        cam = GetComponent<Camera>();
        defaultFov = cam.fieldOfView;
    }

    private void Start()
    {
        origFov = cam.fieldOfView;
        position = transform.position;
        rotation = transform.rotation;
    }

    /// <summary>
    /// The list stays sorted ascending, so index 0 is always the smallest lock point, the one
    /// FixedUpdate clamps to; duplicates are kept and Remove drops one copy.
    /// </summary>
    public void AddLockPoint(float point)
    {
        lockPoints.Add(point);
        lockPoints.Sort();
    }

    public void RemoveLockPoint(float point)
    {
        lockPoints.Remove(point);
        lockPoints.Sort();
    }

    /// <summary>
    /// Levels 1 to 3 each show one effect and add 5, 10 or 20 degrees of FOV; any other level hides
    /// all effects without zooming but still schedules the hide.
    /// </summary>
    public void BoostParticles(int level)
    {
        EnableBoostEffect(level);

        switch (level)
        {
            case 1:
                SpeedUpEffect(5f);
                break;
            case 2:
                SpeedUpEffect(10f);
                break;
            case 3:
                SpeedUpEffect(20f);
                break;
        }

        if (boostParticleCoroutine != null)
        {
            StopCoroutine(boostParticleCoroutine);
        }

        // Restarting here means a new boost within a second keeps its effect for a full second
        // from now.
        boostParticleCoroutine = StartCoroutine(BoostParticleSequence());
    }

    private IEnumerator BoostParticleSequence()
    {
        yield return new WaitForSeconds(1f);
        EnableBoostEffect(0);
    }

    /// <summary>
    /// All three are hidden first, so at most one is ever visible.
    /// </summary>
    private void EnableBoostEffect(int level)
    {
        boostEffect1.gameObject.SetActive(false);
        boostEffect2.gameObject.SetActive(false);
        boostEffect3.gameObject.SetActive(false);

        switch (level)
        {
            case 1:
                boostEffect1.gameObject.SetActive(true);
                break;
            case 2:
                boostEffect2.gameObject.SetActive(true);
                break;
            case 3:
                boostEffect3.gameObject.SetActive(true);
                break;
        }
    }

    private void FixedUpdate()
    {
        // While sinking, the last target is kept so the camera does not follow the player down; y
        // is also kept at or above 0.
        if (The.player.crashType != Pawn.CrashType.Sinking)
        {
            target = The.player.transform.position;
        }

        target.y = Mathf.Max(target.y, 0f);

        // Reset every step so the slower speed set for a crash only applies while that game-over
        // state holds.
        targetSpeed = 18f;

        switch (The.gameLogic.gameState)
        {
            case GameState.MainMenu:
                targetRotation = Quaternion.Euler(22f, -6f, -2f);
                offsetTarget = new Vector3(0.1f, 0.6f, 0f);
                targetDistance = 10f;
                break;
            case GameState.Gameplay:
                targetRotation = Quaternion.Euler(22f, -6f, -2f);
                offsetTarget = new Vector3(0.8f, 2f, 0f);
                targetDistance = 10f;

                if (Var.tutorialCompleted)
                {
                    // With the camera at z=100 the limit becomes 88, so a target at z=80 is
                    // followed as if at 88.
                    maxBackPoint = Mathf.Max(maxBackPoint, transform.position.z - 12f);
                    target.z = Mathf.Max(target.z, maxBackPoint);
                }

                if (lockPoints.Count > 0) target.z = Mathf.Min(target.z, lockPoints[0]);
                break;
            case GameState.GameOver:
                GameOverState();
                break;
            case GameState.GameOverCoinsCollected:
                GameOverState();
                break;
        }

        // With a 0.02 s fixed step the factor is 0.1 per step, an exponential ease; the follow
        // point uses 18*0.02 = 0.36, or 0.08 after a crash.
        rotation = Quaternion.Lerp(rotation, targetRotation, 5f * Time.fixedDeltaTime);
        offset = Vector3.Lerp(offset, offsetTarget, 5f * Time.fixedDeltaTime);
        targetPosition = Vector3.Lerp(targetPosition, target + offset, targetSpeed * Time.fixedDeltaTime);
        distance = Mathf.Lerp(distance, targetDistance, 3f * Time.fixedDeltaTime);
        position = targetPosition + rotation * new Vector3(0f, 0f, -distance);
        transform.position = position;
        transform.rotation = rotation;
    }

    /// <summary>
    /// Snaps the follow point to the player plus the current eased offset so the camera does not
    /// glide in from its old place.
    /// </summary>
    public void ResetCamPosition()
    {
        target = The.player.transform.position;
        targetPosition = target + offset;
    }

    /// <summary>
    /// Game-over types not listed keep the previous offset target.
    /// </summary>
    private void GameOverState()
    {
        targetDistance = 10f;
        targetRotation = Quaternion.Euler(22f, -6f, -2f);

        switch (The.gameLogic.gameOverType)
        {
            case GameOverType.Crash:

                offsetTarget = new Vector3(0.7f, 2f, 0f);
                targetDistance = 10f;
                targetSpeed = 4f;
                break;
            case GameOverType.LoseRace:

                offsetTarget = new Vector3(0.7f, 2f, 0f);
                targetDistance = 10f;
                break;
            case GameOverType.WinRace:
                targetRotation = Quaternion.Euler(22f, -6f, -2f);
                offsetTarget = Vector3.zero;
                targetDistance = 6f;
                break;
        }
    }

    public void LevelUpEffects()
    {
        CreateEffect(levelUpEffect);
    }

    public void ChallengeCompleteEffects()
    {
        CreateEffect(challengeCompleteEffect);
    }

    public void FinishlineEffects()
    {
        CreateEffect(finishlineEffect);
    }

    /// <summary>
    /// The clone is parented to the camera so it moves with the view.
    /// </summary>
    public void CreateEffect(GameEffect effect)
    {
        Instantiate(effect, transform).gameObject.SetActive(true);
        Audio.PlayClip(The.resources.sounds.confettiBurst, 1f, false);
    }

    /// <summary>
    /// Stopping the running zoom first keeps two coroutines from writing fieldOfView at once.
    /// </summary>
    public void SpeedUpEffect(float amount)
    {
        if (zoomFovCoroutine != null)
        {
            StopCoroutine(zoomFovCoroutine);
        }

        zoomFovCoroutine = StartCoroutine(SpeedUpSequence(amount));
    }

    private IEnumerator SpeedUpSequence(float amount)
    {
        var t = 0f;
        // This local hides the field of the same name and snapshots the current FOV, which may be
        // mid-zoom if a previous run was cut off.
        float origFov = cam.fieldOfView;
        var smoothCurve = Rennotra.Math.Curves.CreateSmoothCurve();

        // Both phases last about one second of frame time; t can pass 1 on the last frame. The
        // second phase eases back to the FOV read in Awake.
        while (t < 1f)
        {
            t += Time.deltaTime;
            cam.fieldOfView = Mathf.Lerp(origFov, origFov + amount, speedUpCurve.Evaluate(t));
            yield return null;
        }

        origFov = cam.fieldOfView;
        t = 0f;

        while (t < 1f)
        {
            t += Time.deltaTime;
            float value = smoothCurve.Evaluate(t);
            cam.fieldOfView = Mathf.Lerp(origFov, defaultFov, value);
            yield return null;
        }
    }

    /// <summary>
    /// Culling uses a huge orthographic box, rebuilt from the current view each frame since the
    /// camera moves, so objects outside the real frustum are not culled.
    /// </summary>
    private void OnPreCull()
    {
        cam.cullingMatrix = (
                                   Matrix4x4.Ortho(-99999, 99999, -99999, 99999, 0.001f, 99999)
                                   * Matrix4x4.Translate(Vector3.forward * -99999 / 2f)
                               ) * cam.worldToCameraMatrix;
    }

    private void OnDisable()
    {
        cam.ResetCullingMatrix();
    }

    /// <summary>
    /// Marks a point horizonDistance ahead of the camera along z, at height 0.5.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawCube(new Vector3(0f, 0.5f, transform.position.z + horizonDistance), new Vector3(3f, 0.1f, 0.1f));
    }
}
