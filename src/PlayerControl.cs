/*
 * Drives the player's boat on top of the Pawn base class. Each physics step reads held input,
 * steers, spins the boat in the air, counts flips, tracks distance, pulls in nearby coins for a
 * magnet power and sets engine and mid-air sound levels. Crash either starts a flip-over recovery
 * (when an unsinkable effect is active) or records a real crash, which leads to a tutorial reset
 * or a game over. ResetPlayer blocks repeat calls and runs ResetSequence to restore physics,
 * position and camera. Landing grades the touchdown with two downward raycasts and, after flips,
 * sets perfectBoost; a LeanTween call tracked by boostID clears it later. CollectCurrency builds a
 * short streak that Update flushes to the UI and to stats, with shared state held in the static
 * The and Var holders.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerControl : Pawn
{
    /// <summary>
    /// Id of the pending LeanTween call that zeroes perfectBoost. Starts at -1 before any boost is
    /// scheduled. Jump and Landing cancel it, so an older timer cannot wipe a newer boost.
    /// </summary>
    private int boostID = -1;
    /// <summary>
    /// Shared by all instances. StartMoving copies it into normalSpeed.
    /// </summary>
    public static float playerStartingSpeed = 3f;
    /// <summary>
    /// Shared by all instances and replaced in StartMoving with the value for the current boost
    /// level. Landing multiplies the boost by it.
    /// </summary>
    public static float boostMultiplier = 5f;

    [Header("Player")]
    public GameSound midAirSource;
    public AnimationCurve pullbackCurve;
    /// <summary>
    /// Computed each physics step from vertical speed, within 0.1 to 0.5 before it is scaled by
    /// time scale.
    /// </summary>
    private float midAirVolume;

    [HideInInspector]
    public bool mysteryBoxCollected;
    /// <summary>
    /// Incremented with every completed flip and never reset in this class.
    /// </summary>
    internal int totalFlipCount;
    /// <summary>
    /// Number of perfect landings in a row. Any non-perfect landing sets it back to zero, and its
    /// highest value is saved to Var.perfectLandingStreak.
    /// </summary>
    internal int perfectCount;
    /// <summary>
    /// Half-flip latch. It is armed when the nose points upward in the air and cleared when a flip
    /// is counted, so each full rotation is counted once.
    /// </summary>
    internal bool completingFlip;
    private bool touching;
    private Vector2 oldTouchPos;
    private Vector2 touchPos;
    private Vector2 touchDelta;
    /// <summary>
    /// When true, direction decays toward zero each physics step (see the end of FixedUpdate).
    /// </summary>
    private bool autoAlignDirection;
    /// <summary>
    /// Seconds of held input with almost no forward motion. Reaching 2.5 triggers a reset 15 units
    /// back.
    /// </summary>
    private float stuckTimer;
    private float savedTimeScale;

    /// <summary>
    /// Engine sound component on the same object, found in Awake. Its volume and pitch come from
    /// engineVolume and enginePitch at the end of every FixedUpdate.
    /// </summary>
    internal GameSound engineGameSound;
    /// <summary>
    /// Raised by PlayEngineSound and lowered by StopEngineSound, then applied after scaling by time
    /// scale.
    /// </summary>
    internal float engineVolume;
    internal float enginePitch;

    /// <summary>
    /// Counts down from 0.3 s after each pickup. Update flushes currencyStreak when it reaches
    /// zero.
    /// </summary>
    internal float currencyStreakTimer;
    internal double currencyStreak;
    internal CurrencyType currencyStreakType;

    /// <summary>
    /// Applied in Start and applied again in ResetSequence, because the reset rebuilds the body's
    /// settings.
    /// </summary>
    private float maxAngularVelocity = 7f;

    /// <summary>
    /// True while FlippingOverSequence runs. It suppresses spin torque, acceleration, jump torque
    /// and further flip-overs from Crash.
    /// </summary>
    private bool flippingOver;

    protected override void Awake()
    {
        base.Awake();
        // Must run before FixedUpdate, which writes this component's volume and pitch every step.
        engineGameSound = GetComponent<GameSound>();
        // Registers this instance as the global player used by other systems.
        The.player = this;
    }

    protected override void Start()
    {
        base.Start();

        // 3 × 20 = 60.
        maxJumpSpeed = 3f * 20f;
        // Scales drag by 0.6 + 0.4 × speed multiplier. A multiplier of 1 leaves drag unchanged,
        // and a multiplier of 2 raises it by 40%.
        body.angularDrag *= (0.6f + (Var.GetSpeedMultiplier(Var.speedLevel) * 0.4f));

        foreach (ShipSkin skin in The.gameLogic.shipSkins)
        {
            // && binds tighter than ||. A skin matches when it is the temporary selection, or when
            // it is the saved selection and no temporary one is set. The first match wins.
            if (Var.tempSelectedShip == skin.name || skin.name == Var.selectedShipName && string.IsNullOrEmpty(Var.tempSelectedShip))
            {
                The.gameLogic.SwitchSkin(skin);
                break;
            }
        }

        body.maxAngularVelocity = maxAngularVelocity;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if (midAirSource.source)
        {
            // The mid-air loop plays only in the air and stops in both game-over states.
            midAirSource.source.enabled = inAir && The.gameLogic.gameState != GameState.GameOver && The.gameLogic.gameState != GameState.GameOverCoinsCollected;
            // Example: a vertical speed of 20 gives 0.1 + 0.2 = 0.3. Speeds of 40 or more reach
            // the cap of 0.5.
            midAirVolume = 0.1f + Mathf.Clamp(Mathf.Abs(body.velocity.y) * 0.01f, 0f, 0.4f);
        }
        if (midAirSource.source.enabled)
        {
            // Multiplying by time scale silences the loop while time is paused and quiets it in
            // slow motion.
            midAirSource.volume = midAirVolume * Time.timeScale;
        }

        switch (The.gameLogic.gameState)
        {
            case GameState.Gameplay:

                // ActionInput is true only when input is held and nothing blocks control.
                if (ActionInput())
                {
                    // Low forward speed or a sleeping body counts as stuck. The timer must keep
                    // growing across steps without a break in held input.
                    if (Mathf.Abs(body.velocity.z) < 0.5f || body.IsSleeping())
                    {
                        stuckTimer += Time.fixedDeltaTime;
                        if (stuckTimer > 2.5f)
                        {
                            stuckTimer = 0f;
                            ResetPlayer(transform.position.z - 15f);
                        }
                    }
                    else
                    {
                        stuckTimer = 0f;
                    }

                    if (!inAir)
                    {
                        // The engine sound ramps up only while on the ground with input held.
                        PlayEngineSound();
                    }

                    touchPos = Input.mousePosition;

                    // When the held input is a key or a joystick button rather than the mouse
                    // button, touching is set directly. This skips the baseline capture below.
                    if (!Input.GetMouseButton(0))
                    {
                        touching = true;
                    }

                    // On the first step of a mouse hold, the baseline is set to the current
                    // position, so the first steering delta is zero.
                    if (!touching)
                    {
                        oldTouchPos = touchPos;
                        touching = true;
                    }

                    if (touching)
                    {
                        // Nothing here runs while time is paused.
                        if (Time.fixedDeltaTime > 0f && Time.timeScale > 0f)
                        {
                            accelerating = true;

                            if (inAir)
                            {
                                autoAlignDirection = true;

                                if (canFlip && !flippingOver)
                                {
                                    // Lerp clamps its factor to 0–1, so spin is 0 at or below
                                    // normalSpeed and −75 at fastSpeed or above. Halfway between
                                    // the two speeds gives −37.5.
                                    float spin = -Mathf.Lerp(0f, 75f, ((speed - normalSpeed) / (fastSpeed - normalSpeed)));
                                    // Each SpinSpeed power modifies the spin in turn, in list
                                    // order.
                                    foreach (BoatPower power in currentSkin.powers)
                                    {
                                        if (power.type == BoatPower.Type.SpinSpeed)
                                        {
                                            spin = power.ModifyValue(spin);
                                        }
                                    }

                                    // The torque is scaled by the physics step, so the spin per
                                    // second does not depend on the fixed step length.
                                    body.AddTorque(new Vector3(Time.fixedDeltaTime * spin, 0f, 0f));
                                }
                            }
                            else
                            {
                                // On the ground, a mouse hold keeps the steering angle. A key or
                                // joystick hold lets it recentre.
                                if (Input.GetMouseButton(0))
                                {
                                    autoAlignDirection = false;
                                }
                                else
                                {
                                    autoAlignDirection = true;
                                }
                            }

                            //INPUT CONTROLS
                            if (Input.GetMouseButton(0))
                            {
                                int scrWidth = UnityEngine.Screen.width;
                                int scrHeight = UnityEngine.Screen.height;
                                float aspectRatio = (float)scrWidth / scrHeight;
                                // The drag distance is scaled by aspect ratio and by the physics
                                // step. The update below multiplies by the step again, so the
                                // steering gain depends on the square of the step.
                                touchDelta = (touchPos - oldTouchPos) * aspectRatio * Time.fixedDeltaTime;
                                if (inAir) { direction += (touchDelta.x * Time.fixedDeltaTime * Var.airControlSensitivity); }
                                else { direction += (touchDelta.x * Time.fixedDeltaTime * Var.controlSensitivity); }
                                // Moving the baseline forward means each step measures only new
                                // finger movement.
                                oldTouchPos = touchPos;
                            }
                            else
                            {
                                float hIn = Input.GetAxis("Horizontal");
                                // A full axis value adds 256 × step degrees to direction. That is
                                // 5.12 at a 0.02 s step.
                                direction += (hIn * 256f * Time.fixedDeltaTime);
                            }
                        }
                    }
                }
                else
                {
                    // Without input, stuck time drains instead of being zeroed, so brief releases
                    // do not fully clear it.
                    if (stuckTimer > 0f)
                    {
                        stuckTimer -= Time.fixedDeltaTime;
                    }

                    StopEngineSound();
                    touching = false;
                    accelerating = false;
                    autoAlignDirection = true;
                }

                // A flip-over cancels acceleration even while input is held.
                if (flippingOver)
                {
                    accelerating = false;
                }

                if (canFlip && inAir)
                {
                    // forward.y ≤ −0.5 means the nose is at least 30° below horizontal. A flip
                    // counts only if completingFlip was armed earlier by pointing the nose up.
                    if (transform.forward.y <= -0.5f && completingFlip)
                    {
                        flipCount++;
                        if (!Var.currentBoss)
                        {
                            Var.flipCount++;
                        }
                        Var.totalFlips++;
                        totalFlipCount++;

                        //Flip Currency
                        int flipReward = (int)(Var.coinsPerFlip * Var.GetEarningsMultiplier(Var.earningLevel));
                        Var.scoreInRun += flipReward;
                        if (!Var.currentBoss)
                        {
                            Var.coinsFromFlips += flipReward;
                        }
                        Var.coinsFromFlipsTotal += flipReward;

                        if (The.gameLogic.gameState == GameState.Gameplay)
                        {
                            // The message shows the cumulative figure, flipCount × reward; for
                            // example, 45 on the third flip at 15 each. Only one reward is added
                            // to the score per flip.
                            The.gameUI.inGameScreen.ShowActionMessage(InGameScreen.ActionMessageType.FlipCount, flipCount * flipReward);
                            // The clip index is clamped so high flip counts reuse the last clip.
                            Audio.PlayClip(The.resources.sounds.flipping.clipList[Mathf.Min(flipCount, The.resources.sounds.flipping.clipList.Length - 1)], 1f);
                        }

                        completingFlip = false;
                    }
                    if (transform.forward.y > 0f && !completingFlip)
                    {
                        completingFlip = true;

                        if (!Var.tutorialCompleted)
                        {
                            // After more than two failed jumps, the jump tutorial appears when the
                            // nose goes up while input is held.
                            if (The.tutorial.jumpsFailed > 2)
                            {
                                if (ActionInput())
                                {
                                    The.tutorial.EnableJumpTutorial();
                                }
                            }
                        }
                    }
                }

                //Distance
                if (transform.position.z / 10f > distance)
                {
                    // At most one increment per step, so distance tracks z in steps of 10. If the
                    // boat moves more than 10 units in one step, the count catches up over the
                    // following steps.
                    distance++;
                    Var.totalDistance += 10f;
                    The.gameUI.AddDistance((float)distance * 10f);
                }

                if (inAir)
                {
                    StopEngineSound();
                }

                DetectCeiling();

                foreach (BoatPower power in currentSkin.powers)
                {
                    switch (power.type)
                    {
                        case BoatPower.Type.CoinMagnet:
                            // Pulls every generated coin within power.value of the boat. Destroyed
                            // entries are skipped, and coins already being pulled are skipped so
                            // DistanceCollect runs once per coin.
                            foreach (CurrencyItem currencyItem in The.gameLogic.generatedCoins)
                            {
                                if (!currencyItem)
                                {
                                    continue;
                                }
                                if (currencyItem.distanceCollecting)
                                {
                                    continue;
                                }

                                if (Vector3.Distance(transform.position, currencyItem.transform.position) < power.value)
                                {
                                    currencyItem.DistanceCollect();
                                }
                            }
                            break;
                    }
                }
                break;

            case GameState.GameOver:
                accelerating = false;
                autoAlignDirection = true;
                // After landing past the finish, the boat's rotation is eased toward upright at a
                // rate of 10 × step per step.
                if ((!inAir) && transform.position.z > The.world.finishPosition)
                {
                    transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.identity, Time.fixedDeltaTime * 10f);
                }
                break;
            case GameState.GameOverCoinsCollected:
                accelerating = false;
                autoAlignDirection = true;
                StopEngineSound();
                break;
            case GameState.MainMenu:
                break;
        }

        if (!crashed)
        {
            if (autoAlignDirection)
            {
                // Shrinks direction by 3 × step of itself each step; at a 0.02 s step that is 6%
                // per step. It is skipped while crashed.
                direction -= (direction * 3f * Time.fixedDeltaTime);
            }
        }

        // Damps the boat after a crash or at game over. In race endings, braking waits until the
        // boat is 20 units past the finish line.
        if (crashed || The.gameLogic.gameState == GameState.GameOver || The.gameLogic.gameState == GameState.GameOverCoinsCollected)
        {
            bool slowDown = true;
            if (The.gameLogic.gameOverType == GameOverType.LoseRace || The.gameLogic.gameOverType == GameOverType.WinRace)
            {
                if (The.finishline)
                {
                    if (transform.position.z < The.finishline.transform.position.z + 20f)
                    {
                        slowDown = false;
                    }
                }
            }

            if (slowDown)
            {
                StopEngineSound();

                // Generic crashes skip this damping. Other crash types lose 2 × step of their
                // velocity each step.
                if (crashType != CrashType.Generic)
                {
                    speed = Mathf.MoveTowards(speed, 0f, Time.fixedDeltaTime * acceleration);
                    body.velocity -= body.velocity * Time.fixedDeltaTime * 2f;
                }
            }
        }

        // Applied in every state, so the ramps from Play/StopEngineSound always reach the audio.
        engineGameSound.volume = engineVolume * Time.timeScale;
        engineGameSound.source.pitch = enginePitch * Time.timeScale;
    }

    /// <summary>
    /// Unity can run this focus message as a coroutine. After a frame, it clears touch tracking,
    /// puts the baseline at the bottom centre of the screen and zeroes steering, so regaining focus
    /// does not produce a large drag delta.
    /// </summary>
    IEnumerator OnApplicationFocus(bool hasFocus)
    {
        yield return null; //Needed because of mousePosition...

        touching = false;
        oldTouchPos = new Vector2(Screen.width * 0.5f, 0f);
        touchPos = oldTouchPos;
        touchDelta = Vector2.zero;
        direction = 0f;
    }

    /// <summary>
    /// Ignored while a reset is already running or outside gameplay. The reviving flag blocks
    /// re-entry until ResetSequence finishes about 0.7 s later.
    /// </summary>
    public override void ResetPlayer(float posZ = 0f)
    {
        if (reviving)
        {
            return;
        }
        if (The.gameLogic.gameState != GameState.Gameplay)
        {
            return;
        }

        reviving = true;
        canMove = false;
        The.gameUI.fadeAnimator.SetTrigger("FadeToBlack");
        The.gameUI.fadeAnimator.SetTrigger("FadeToGame");
        StartCoroutine(ResetSequence(posZ));
    }

    private IEnumerator ResetSequence(float posZ = 0)
    {
        // The first 0.2 s lets the fade cover the screen before the boat is moved.
        yield return new WaitForSeconds(0.2f);

        if (sinkingParticles)
        {
            sinkingParticles.Stop();
        }

        crashed = false;
        crashType = CrashType.None;
        // The boat restarts in the air, 5 units up at x = 0, and falls onto the track.
        inAir = true;
        grounded = false;
        canMove = false;

        direction = 0f;
        flipCount = 0;
        preCrashFlipCount = 0;

        body.velocity = Vector3.zero;
        body.angularVelocity = Vector3.zero;
        body.drag = 0f;
        body.angularDrag = 2f;
        body.maxAngularVelocity = maxAngularVelocity;
        // Freezing Y and Z rotation leaves the body free only to pitch.
        body.constraints = RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;

        transform.rotation = Quaternion.identity;
        transform.position = new Vector3(0f, 5f, posZ);

        currentSkin.animator.SetBool("Crashed", false);
        shadow.gameObject.SetActive(true);
        capsuleCollider.enabled = true;

        // Disabling the holder and recomputing centre of mass and inertia bases them on the
        // remaining colliders again.
        if (currentSkin.colliderHolder)
        {
            currentSkin.colliderHolder.SetActive(false);
            body.ResetCenterOfMass();
            body.ResetInertiaTensor();
        }

        // Turns collision back on between every child collider and each water piece, undoing any
        // earlier IgnoreCollision between them.
        Collider[] colls = transform.GetComponentsInChildren<Collider>();
        foreach (TrackPiece trackPiece in The.world.waterPieces)
        {
            foreach (Collider coll in colls)
            {
                Physics.IgnoreCollision(trackPiece.meshCollider, coll, false);
            }
        }

        The.gameCamera.ResetCamPosition();

        if (!Var.tutorialCompleted)
        {
            The.tutorial.ShowHoldHand();
            if (The.tutorial.jumpsFailed > 2)
            {
                The.tutorial.ShowTutorialText();
            }
        }

        // Control comes back 0.5 s after the boat is placed.
        yield return new WaitForSeconds(0.5f);
        reviving = false;
        canMove = true;
    }

    public enum RollDirection
    {
        None,
        Left,
        Right
    }

    /// <summary>
    /// Recovery from a sinking crash in three phases: sink and level out, jump out with an optional
    /// barrel roll, then ease the roll back to zero. Random.value picks the roll: above 0.65 is
    /// left (about 35%), 0.35–0.65 is right (about 30%), and the rest has no roll.
    /// </summary>
    private IEnumerator FlippingOverSequence()
    {
        float t = 0f;

        Quaternion origRotation = transform.rotation;
        float oldSpeed = body.velocity.z;

        canBob = false;

        RollDirection rollDir = RollDirection.None;
        GameEffect sinkSplash = Instantiate(The.resources.effects.waterSplashBig, new Vector3(transform.position.x, groundHeight, transform.position.z), Quaternion.Euler(0f, direction, 0f));
        sinkSplash.transform.SetParent(transform);
        sinkSplash.SetParticleColor(The.world.particleGradient);
        float rDir = Random.value;

        if (rDir > 0.65f)
        {
            rollDir = RollDirection.Left;
        }
        else if (rDir > 0.35f)
        {
            rollDir = RollDirection.Right;
        }

        // Lasts about 0.67 s. Upward velocity is removed, rotation eases toward upright and the
        // graphics sink 2 units below the body.
        while (t < 1f)
        {
            t += (Time.deltaTime * 1.5f);

            Vector3 bodyVel = body.velocity;
            if (bodyVel.y > 0f)
            {
                bodyVel.y = 0f;
            }
            body.velocity = bodyVel;

            transform.rotation = Quaternion.Lerp(origRotation, Quaternion.identity, t);
            graphicsHolder.position = Vector3.Lerp(transform.position, transform.position + new Vector3(0f, -2f, 0f), t);
            yield return null;
        }

        bool jumpingOut = true;

        body.MovePosition(body.position + new Vector3(0f, 0.2f, 0f));
        // Launches upward at 14 with half the forward speed the boat had when the sequence began.
        body.velocity = new Vector3(body.velocity.x, 14f, oldSpeed * 0.5f);
        GameEffect unsinkSplash = Instantiate(The.resources.effects.unsinkWater, transform.position, Quaternion.Euler(0f, direction, 0f));
        unsinkSplash.transform.SetParent(transform);
        unsinkSplash.SetParticleColor(The.world.particleGradient);

        float roll = 0f;
        float rollMult = 0f;

        // Left starts at −180 and rolls positive; right starts at 180 and rolls negative. Both
        // move toward 0 at 190°/s. With no roll direction, the roll stays 0.
        switch (rollDir)
        {
            case RollDirection.Left:
                roll = -180f;
                rollMult = 1f;
                break;
            case RollDirection.Right:
                roll = 180f;
                rollMult = -1f;
                break;
        }

        t = 0f;

        // Runs until the boat is falling and touches down.
        while (jumpingOut)
        {
            // Pitch follows vertical speed: rising at 5 gives −20°, capped at ±40°.
            transform.rotation = Quaternion.Euler(Mathf.Clamp(-body.velocity.y * 4f, -40f, 40f), transform.localEulerAngles.y, 0f);
            Vector3 bodyVel = body.velocity;
            // Damps vertical speed by half of itself per second.
            bodyVel.y -= bodyVel.y * 0.5f * Time.deltaTime;
            body.velocity = bodyVel;

            roll += (190f * rollMult * Time.deltaTime);
            contents.localRotation = Quaternion.Euler(0f, 0f, roll);

            if (body.velocity.y < 0f)
            {
                if (grounded || !inAir)
                {
                    jumpingOut = false;
                }
            }
            // The graphics rise back to the body over 0.2 s.
            if (t < 1f)
            {
                t += Time.deltaTime * 5f;
                graphicsHolder.position = Vector3.Lerp(transform.position + new Vector3(0f, -2f, 0f), transform.position, t);
            }
            yield return null;
        }

        canBob = true;
        bobSpeed += new Vector3(0f, -4f, 0f);
        // Cleared before the roll settles, so a new flip-over can start during the last phase.
        flippingOver = false;

        t = 0f;
        float oldRoll = roll;
        while (t < 1f)
        {
            t += Time.deltaTime * 3f;
            // LerpAngle takes the shortest path back to 0 over about 0.33 s.
            roll = Mathf.LerpAngle(oldRoll, 0f, t);
            contents.localRotation = Quaternion.Euler(0f, 0f, roll);
            yield return null;
        }
    }

    public override void Crash(CrashType targetType, bool modifyCrashType = false)
    {
        // God mode or a disabled crash flag ignores the call entirely.
        if (!canCrash || Cheats.godmode) { return; }

        if (!crashed)
        {
            if (targetType == CrashType.Sinking)
            {
                // An unsinkable effect turns a sinking crash into a flip-over at 30% of the
                // current speed. It returns before base.Crash, so no crash state is set. Repeat
                // calls during the flip-over also just return.
                if (Var.unsinkableActive || currentSkin.GetSpecificPower(BoatPower.Type.Unsinkable) != null)
                {
                    if (!flippingOver)
                    {
                        flippingOver = true;
                        StartCoroutine(FlippingOverSequence());
                        body.velocity *= 0.3f;
                    }
                    return;
                }
            }

            Vibration.Notification(IosTapticFeedback.NotificationFeedback.Error);
        }

        // 2 s before the tutorial reset or game over, or 2.5 s for Generic crashes.
        float delay = 2f;
        if (targetType == CrashType.Generic) { delay = 2.5f; }

        if (!crashed)
        {
            // In the tutorial, only the first crash schedules a reset to the tutorial's reset
            // point and counts a failed jump.
            if (!Var.tutorialCompleted)
            {
                if (!reviving)
                {
                    LeanTween.delayedCall(delay, () =>
                    {
                        ResetPlayer(The.tutorial.GetResetPoint());
                    });
                    The.tutorial.HideHoldHand(false);
                    The.tutorial.jumpsFailed++;
                }
            }
        }

        bool sink = false;

        if (!crashed)
        {
            // Recorded only for the first crash. A sinking crash counts as Sinking if flips were
            // made before it, and as ObstacleCrash otherwise.
            switch (targetType)
            {
                case CrashType.None:
                    The.gameLogic.initialCrashType = SpecificCrashType.None;
                    break;
                case CrashType.Generic:
                    The.gameLogic.initialCrashType = SpecificCrashType.SolidCrash;
                    break;
                case CrashType.Sinking:
                    sink = true;
                    if (preCrashFlipCount > 0)
                    {
                        The.gameLogic.initialCrashType = SpecificCrashType.Sinking;
                    }
                    else
                    {
                        The.gameLogic.initialCrashType = SpecificCrashType.ObstacleCrash;
                    }
                    break;
                default:
                    break;
            }
        }

        // Counts consecutive sinking crashes; any other crash sets it back to zero.
        if (sink)
        {
            Var.sinkInARow++;
        }
        else
        {
            Var.sinkInARow = 0;
        }

        base.Crash(targetType, modifyCrashType);

        // Returns if base.Crash has already ended the game.
        if (The.gameLogic.gameState == GameState.GameOver)
        {
            return;
        }

        // Outside the tutorial, a game over is requested after the delay. Only Generic crashes add
        // to the crash counters.
        if (Var.tutorialCompleted)
        {
            if (targetType == CrashType.Generic)
            {
                if (!Var.currentBoss)
                {
                    Var.timesCrashed++;
                }
                Var.timesCrashedTotal++;
            }
            The.gameLogic.GameOver(GameOverType.Crash, delay);
        }
    }

    /// <summary>
    /// Sets up a run: the skin's engine clip, the boost multiplier for the current level, the base
    /// speed and the mid-air clip, which stays off until FixedUpdate enables it in the air.
    /// </summary>
    public override void StartMoving()
    {
        base.StartMoving();

        if (currentSkin.customEngineSound)
        {
            engineGameSound.source.clip = currentSkin.customEngineSound;
            engineGameSound.source.Play();
        }

        boostMultiplier = Var.GetBoostVal(Var.boostLevel);

        normalSpeed = playerStartingSpeed;

        if (midAirSource.source)
        {
            midAirSource.source.enabled = false;
            midAirSource.source.clip = The.resources.sounds.midAir;
        }
    }

    /// <summary>
    /// Ramps volume toward 1.5 and pitch toward 1 at 2 per second. At a 0.02 s step, volume goes
    /// from 0 to 1.52 in 38 calls.
    /// </summary>
    internal void PlayEngineSound()
    {
        if (engineVolume < 1.5f)
        {
            engineVolume += 2f * Time.fixedDeltaTime;
        }

        if (enginePitch < 1f)
        {
            enginePitch += 2f * Time.fixedDeltaTime;
        }
    }

    /// <summary>
    /// Ramps volume and pitch down at the same rate PlayEngineSound raises them.
    /// </summary>
    internal void StopEngineSound()
    {
        if (engineVolume > 0f)
        {
            engineVolume -= 2f * Time.fixedDeltaTime;
        }

        if (enginePitch > 0f)
        {
            enginePitch -= 2f * Time.fixedDeltaTime;
        }
    }

    public override void Jump()
    {
        // Cancelling the pending clear and zeroing the boost means the boost ends on takeoff.
        LeanTween.cancel(boostID);
        perfectBoost = 0f;
        base.Jump();
        if (!Var.currentBoss)
        {
            Var.jumps++;
        }
        Var.jumpsTotal++;
        if (canFlip)
        {
            Audio.PlayClip(The.resources.sounds.takeOff, 0.55f);
            if (canStartRot && ActionInput() && !flippingOver)
            {
                // Only with input held and after a landing has re-armed canStartRot. The impulse
                // is −30 × multiplier^1.1; a multiplier of 2 gives about −64.3.
                body.AddTorque(new Vector3(-30f * Mathf.Pow(Var.GetSpeedMultiplier(Var.speedLevel), 1.1f), 0f, 0f), ForceMode.Impulse);
                canStartRot = false;
            }
        }
    }

    /// <summary>
    /// Returns false while any listed blocker is active. Otherwise it is true for the left mouse
    /// button or a touch, the up arrow, or any of joystick 1's buttons 0–19.
    /// </summary>
    public bool ActionInput()
    {
        if (!canMove ||
            The.gameUI.loadingScreenEnabled ||
            crashed ||
            Rennotra.Console.isEnabled ||
            TouchControls.IsPointerBlocked() ||
            The.gameUI.shopMenu.open ||
            The.gameUI.optionsMenu.open ||
            The.gameUI.chellangeCompletePopup.open || The.gameUI.specialBoatPopup.open
            )
        {
            return false;
        }

        return Input.GetMouseButton(0) || Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.Joystick1Button0) || Input.GetKey(KeyCode.Joystick1Button1) || Input.GetKey(KeyCode.Joystick1Button2) || Input.GetKey(KeyCode.Joystick1Button3) || Input.GetKey(KeyCode.Joystick1Button4) || Input.GetKey(KeyCode.Joystick1Button5) || Input.GetKey(KeyCode.Joystick1Button6) || Input.GetKey(KeyCode.Joystick1Button7) || Input.GetKey(KeyCode.Joystick1Button8) || Input.GetKey(KeyCode.Joystick1Button9) || Input.GetKey(KeyCode.Joystick1Button10) || Input.GetKey(KeyCode.Joystick1Button11) || Input.GetKey(KeyCode.Joystick1Button12) || Input.GetKey(KeyCode.Joystick1Button13) || Input.GetKey(KeyCode.Joystick1Button14) || Input.GetKey(KeyCode.Joystick1Button15) || Input.GetKey(KeyCode.Joystick1Button16) || Input.GetKey(KeyCode.Joystick1Button17) || Input.GetKey(KeyCode.Joystick1Button18) || Input.GetKey(KeyCode.Joystick1Button19);
    }

    /// <summary>
    /// Primary amounts are scaled by the earnings multiplier and then by each Coins power; for
    /// example, 1 coin at ×2 adds 2. Secondary amounts are added unscaled and truncated into
    /// gemsInRun. Either type restarts the 0.3 s streak timer and sets the streak type, so a mixed
    /// streak is reported with the last type.
    /// </summary>
    public void CollectCurrency(double amount, CurrencyType currencyType)
    {
        double quantity = amount;
        currencyStreakTimer = 0.3f;
        currencyStreakType = currencyType;

        switch (currencyType)
        {
            case CurrencyType.Primary:
                quantity *= Var.GetEarningsMultiplier(Var.earningLevel);
                foreach (BoatPower power in currentSkin.powers)
                {
                    switch (power.type)
                    {
                        case BoatPower.Type.Coins:
                            quantity = power.ModifyValue((float)quantity);
                            break;
                    }
                }
                currencyStreak += quantity;

                Var.scoreInRun += quantity;

                break;
            case CurrencyType.Secondary:
                currencyStreak += quantity;
                Var.gemsInRun += (int)quantity;
                break;
        }

        The.gameUI.Refresh();
    }

    /// <summary>
    /// Uses frame time, not physics time. Once 0.3 s pass with no new pickup, it shows the streak
    /// total, adds it as an int to the track stats and clears it.
    /// </summary>
    void Update()
    {
        if (currencyStreakTimer > 0f)
        {
            currencyStreakTimer -= Time.deltaTime;
            if (currencyStreakTimer <= 0f)
            {
                currencyStreakTimer = 0f;
                if (currencyStreak > 0)
                {
                    The.gameUI.inGameScreen.CreateCurrencyAddEffect(currencyStreak, currencyStreakType);
                    if (!Var.currentBoss)
                    {
                        Var.coinsCollectedOnTrack += (int)currencyStreak;
                    }
                    Var.coinsCollectedOnTrackTotal += (int)currencyStreak;
                }
                currencyStreak = 0;
            }
        }
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();

        // Keeps the local particle space at world-identity rotation after base.LateUpdate,
        // whatever the boat's rotation.
        localParticleSpace.rotation = Quaternion.identity;
    }

    public void GameOver()
    {

    }

    public override void GenerateRewardObject(RewardObject sourcePrefab)
    {
        base.GenerateRewardObject(sourcePrefab);

        // The true argument includes inactive children.
        foreach (Transform t in infoPoint.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = 10;
        }
    }

    public override void ToggleRewardObject(bool toggle)
    {
        base.ToggleRewardObject(toggle);

        // Gaining the object counts crowns only outside boss runs and plays a success sound and
        // haptic. Losing it plays the lose sound with an error haptic.
        if (toggle)
        {
            if (!Var.currentBoss)
            {
                Var.crownRecievedTimes++;
                Var.crownRecievedTotal++;
            }
            Audio.PlayClip(rewardObject.getSound, 1f);
            Vibration.Notification(IosTapticFeedback.NotificationFeedback.Success);
        }
        else
        {
            Audio.PlayClip(rewardObject.loseSound, 1f);
            Vibration.Notification(IosTapticFeedback.NotificationFeedback.Error);
        }
    }

    public override void Landing()
    {
        base.Landing();

        // Only during gameplay and when not crashed. It re-arms the jump torque, removes vertical
        // velocity and sets angular velocity to (1, 1, 1).
        if (The.gameLogic.gameState == GameState.Gameplay && !crashed)
        {
            canStartRot = true;
            body.velocity = new Vector3(body.velocity.x, 0f, body.velocity.z);
            body.angularVelocity = Vector3.one;

            //Perfect Boost & Other Landing rewards
            if (canFlip)
            {
                float backDist = 0f;
                RaycastHit hit;
                // Downward raycasts from the back and front points measure the height of each end.
                // A miss leaves that distance at 0.
                if (Physics.Raycast(new Ray(back.position, -Vector3.up), out hit))
                {
                    backDist = hit.distance;
                }

                float frontDist = 0f;
                if (Physics.Raycast(new Ray(front.position, -Vector3.up), out hit))
                {
                    frontDist = hit.distance;
                }

                float landingExecution = 1f;

                //Perfect Boost
                if ((Mathf.Abs(backDist - frontDist) < 0.65f && front.transform.position.z > back.transform.position.z) || Cheats.alwaysPerfect)
                {
                    landingExecution = 1f;
                    perfectCount++;
                    if (perfectCount > Var.perfectLandingStreak)
                    {
                        Var.perfectLandingStreak = perfectCount;
                    }
                }
                else
                {
                    perfectCount = 0;
                    Vibration.Impact(IosTapticFeedback.ImpactFeedback.Light);
                }

                //If the boat lands upside down == no boost
                if (flipCount > 0 && transform.up.y > 0.1f)
                {
                    BoatPower boostPower = currentSkin.GetSpecificPower(BoatPower.Type.Boost);

                    LeanTween.cancel(boostID);
                    // The flip count is clamped to the table's range. For example, a table entry
                    // of 1 with boostMultiplier 5 gives 1 × 5 × 1 × 10 = 50.
                    perfectBoost = The.gameLogic.perfectBoostValues[Mathf.Clamp(flipCount, 0, The.gameLogic.perfectBoostValues.Length - 1)] * boostMultiplier * landingExecution * 10f;

                    // A skin with a Boost power modifies the value and plays the special particle
                    // set.
                    if (boostPower != null)
                    {
                        PlayBoostParticles(true);
                        perfectBoost = boostPower.ModifyValue(perfectBoost);
                    }
                    else
                    {
                        PlayBoostParticles(false);
                    }

                    // The id is stored so Jump or the next boosted landing can cancel this clear.
                    boostID = LeanTween.delayedCall(Var.boostTime, () =>
                    {
                        perfectBoost = 0f;
                    }
                    ).id;

                    //Analytics
                    if (flipCount == 2)
                    {
                        if (!Var.currentBoss)
                        {
                            Var.doubleFlips++;
                        }
                        Var.doubleFlipsTotal++;
                    }
                    if (flipCount == 3)
                    {
                        if (!Var.currentBoss)
                        {
                            Var.tripleFlips++;
                        }
                        Var.tripleFlipsTotal++;
                    }

                    Vibration.Impact(IosTapticFeedback.ImpactFeedback.Light);

                    // Boost start clips 0, 1 and 2 are used for clamped indices 1, 2 and 3, each
                    // limited to the array's length. A clamped index above 3 plays no start clip.
                    int soundIndex = Mathf.Clamp(flipCount, 0, The.resources.sounds.boostStart.clipList.Length - 1);
                    The.gameCamera.BoostParticles(soundIndex);

                    AudioClip[] boostSounds = The.resources.sounds.boostStart.clipList;
                    if (currentSkin.boostSounds != null && currentSkin.boostSounds.Length > 0)
                    {
                        boostSounds = currentSkin.boostSounds;
                    }

                    switch (soundIndex)
                    {
                        case 1:
                            Audio.PlayClip(boostSounds[0], 1f);
                            break;
                        case 2:
                            Audio.PlayClip(boostSounds[Mathf.Min(1, boostSounds.Length - 1)], 1f);
                            break;
                        case 3:
                            Audio.PlayClip(boostSounds[Mathf.Min(2, boostSounds.Length - 1)], 1f);
                            break;
                    }

                    GameEffect perfectSplash = Instantiate(The.resources.effects.waterSplashPerfect, transform.position, Quaternion.Euler(0f, direction, 0f));
                    perfectSplash.transform.SetParent(transform);
                    perfectSplash.SetParticleColor(The.world.particleGradient);

                    // Ten or more flips show the LandingPerfect message.
                    if (flipCount >= 10)
                    {
                        The.gameUI.inGameScreen.ShowActionMessage(InGameScreen.ActionMessageType.LandingPerfect, flipCount);
                    }
                    else
                    {
                        The.gameUI.inGameScreen.ShowActionMessage(InGameScreen.ActionMessageType.Landing, flipCount);
                    }

                    if (!Var.tutorialCompleted)
                    {
                        The.tutorial.jumpsCleared++;
                        // The hold hand is hidden on exactly the third cleared jump.
                        if (The.tutorial.jumpsCleared == 3)
                        {
                            The.tutorial.HideHoldHand(false);
                        }
                    }

                    ResetFlipCount();
                }
            }

            // Every grounded gameplay landing clears the flip count, whether or not a boost was
            // given.
            ResetFlipCount();
        }
    }

    /// <summary>
    /// The skin's particle arrays replace the defaults when they are not empty. If both are empty,
    /// nothing plays.
    /// </summary>
    public void PlayBoostParticles(bool isSpecial)
    {
        ParticleSystem[] playSys = new ParticleSystem[0];

        if (isSpecial)
        {
            playSys = specialBoostParticles;
            if (currentSkin.specialBoostParticles.Length > 0)
            {
                playSys = currentSkin.specialBoostParticles;
            }
        }
        else
        {
            playSys = boostParticles;
            if (currentSkin.boostParticles.Length > 0)
            {
                playSys = currentSkin.boostParticles;
            }
        }

        if (playSys.Length == 0)
        {
            return;
        }

        foreach (ParticleSystem ps in playSys)
        {
            ps.Play();
        }
    }

    public override void ObstacleCollision(Collision collision, Obstacle obstacle)
    {
        // Adds a medium haptic after the base collision handling.
        base.ObstacleCollision(collision, obstacle);
        Vibration.Impact(IosTapticFeedback.ImpactFeedback.Medium);
    }
}
