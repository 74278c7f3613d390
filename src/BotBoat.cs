/*
 * Controls AI racers. Each one picks a skin and speed, steers with random tweened direction
 * changes, damps sideways drift in the air, sometimes flips on jumps, and manages its place label,
 * finish and removal. Start sets skin, difficulty and speed, then calls StartMoving if gameplay is
 * already running; StartMoving begins the repeating ChangeDir timer. FixedUpdate handles landing,
 * sinking, boosts and flips, and switches cheap mode by distance from the camera. Update scales
 * and fades the label and destroys the bot once it trails the player by 250 units. The statics
 * started, difficultyLevel and usedSkins are shared by all bots.
 */
using System.Collections.Generic;
using UnityEngine;

public class BotBoat : Pawn
{
    private bool canChangeDir = true;
    /// <summary>
    /// Set 3 s after a bot starts moving; until then the low-speed boost in FixedUpdate is not
    /// applied.
    /// </summary>
    public static bool started = false;

    [Header("Position text")]
    public TextMesh positionText;
    public TextMesh positionTextOutline;
    public TextMesh positionTextOutline2;
    public bool isLeader = false;
    /// <summary>
    /// Keeps its length: every enqueue in GenerateSkin is paired with a dequeue of the oldest
    /// entry.
    /// </summary>
    public static Queue<int> usedSkins = new Queue<int>(4);
    protected float flipChance = 0.2f;
    private float flipMaxTimeLength = 1f;

    public static int difficultyLevel = 0;

    private bool flipping;
    float jumpPitch;

    protected override void Start()
    {
        base.Start();
        GenerateSkin();
        baseNormalSpeed = Random.Range(4f, 8f);
        // Below 40, difficulty follows the starting level. Otherwise a random value from 30 to 49
        // is chosen once and kept while it is nonzero.
        if (Var.startingLevel < 40)
        {
            difficultyLevel = Var.startingLevel;
        }
        else if (difficultyLevel == 0)
        {
            difficultyLevel = Random.Range(30, 50);
        }

        SetupSpeed();
        if (The.gameLogic.gameState == GameState.Gameplay)
        {
            StartMoving();
        }

        // Runs after SetupSpeed so the leader keeps its -0.1. Random.value is never below that, so
        // the leader never flips.
        SetFlipChance();
    }

    protected virtual void SetFlipChance()
    {
        if (!isLeader) flipChance = 0.2f;
    }

    protected virtual void SetupSpeed()
    {
        if (isLeader)
        {
            The.leaderBot = this;
            // Difficulty adds 0.3 per level, up to 20. At difficulty 30: 41.5 + 9 = 50.5; the cap
            // is reached at about 67.
            baseFastSpeed = 41.5f + Mathf.Min(difficultyLevel * 0.3f, 20);
            flipChance = -0.1f;
        }
        else
        {
            baseFastSpeed = Random.Range(35f, 41f) + Mathf.Min(difficultyLevel * 0.3f,20);
        }
    }

    public override void StartMoving()
    {
        base.StartMoving();
        if (Random.value > 0.5f)
        {
            perfectBoost = 50;
        }

        direction = 0;
        // First change comes 1 to 2 s in, then every 5 to 7 s. Both delays are fixed when this
        // call is made.
        InvokeRepeating("ChangeDir", Random.Range(1f, 2f), Random.Range(5f, 7f));
        accelerating = true;
        Invoke("SetStarted", 3);
    }

    private void ChangeDir()
    {
        // Steers only on the water during gameplay; the cooldown below is set in every case.
        if (The.gameLogic.gameState == GameState.Gameplay && !inAir)
        {
            if (Random.value > 0.5f)
            {
                LeanTween.value(gameObject, val => direction = val, direction, 0, .5f);
            }
            else
            {
                if (Mathf.Abs(direction) < 0.5f)
                {
                    LeanTween.value(gameObject, val => direction = val, direction, Random.Range(-15f, 15f), .5f);
                }

                // Always steers toward the centre line: right of centre gets a negative target,
                // left of centre a positive one.
                if (transform.position.x > 0)
                {
                    LeanTween.value(gameObject, val => direction = val, direction, Random.Range(-20f, 0f), .5f);
                }
                else
                {
                    LeanTween.value(gameObject, val => direction = val, direction, Random.Range(0f, 20f), .5f);
                }
            }
        }

        canChangeDir = false;
        // Blocks the off-centre trigger in FixedUpdate for 0.5 s so the bot does not retarget
        // every step.
        Invoke("CanChange", Random.Range(0.5f, 0.5f));
    }

    void SetStarted()
    {
        started = true;
    }

    private void CanChange()
    {
        canChangeDir = true;
    }

    public virtual void GenerateSkin()
    {
        if (isLeader)
        {
            SetSkin(The.world.currentlevel.bossRacer);
        }
        else
        {
            var randomRacerId = Random.Range(0, The.world.currentlevel.regularRacers.Length);
            if (usedSkins.Contains(randomRacerId))
            {
                GenerateSkin();
                return;
            }

            var skin = The.world.currentlevel.regularRacers[randomRacerId];
            // Also re-rolls on the player's selected ship, and on sailing-boat skins when the
            // queue holds -1.
            if (skin.name == Var.selectedShipName || (usedSkins.Contains(-1) && skin.name.Contains("SailingBoat")))
            {
                GenerateSkin();
                return;
            }

            SetSkin(skin);
            usedSkins.Enqueue(randomRacerId);
            usedSkins.Dequeue();
        }
    }

    protected override void FixedUpdate()
    {
        // Physics stops once the bot is within 2 units of the end point.
        body.isKinematic = transform.position.z + 2 > The.world.endPoint.z;
        if (currentSkin)
        {
            if (transform.position.z > The.gameCamera.transform.position.z + 60)
            {
                currentSkin.SwitchDetailMode(DetailMode.Low);
            }
            else
            {
                currentSkin.SwitchDetailMode(DetailMode.High);
            }
        }

        base.FixedUpdate();

        Xdamp = 0;
        if (inAir)
        {
            Xdamp = 5;
        }

        // In the air this removes 5 × step time of the sideways speed each step, which is 10% at a
        // 0.02 s step. On the water Xdamp is 0.
        body.velocity -= new Vector3(body.velocity.x, 0f, 0f) * Xdamp * Time.fixedDeltaTime;
        if (!crashed)
        {
            if (inAir)
            {
                if (!cheapMode && Physics.Raycast(transform.position, Vector3.down, 1.5f))
                {
                    Landing();
                }
            }
            else
            {
                if (canChangeDir && Mathf.Abs(transform.position.x) > Var.trackWidth / 4f)
                {
                    ChangeDir();
                }
                // A boat tipped well past upright sinks.
                if (transform.up.y < -0.2f)
                {
                    Crash(CrashType.Sinking,false);
                }
            }

            if (The.gameLogic.gameState == GameState.Gameplay && !inAir)
            {
                if(started)
                {
                    // After the start, a grounded bot slower than 8.5 gets a boost of 600 to
                    // recover; faster bots get none.
                    if (body.velocity.magnitude < 8.5f)
                    {
                        perfectBoost = 600;
                    }
                    else
                    {
                        perfectBoost = 0;
                    }
                }
                
            }
            else
            {
                body.velocity = new Vector3(body.velocity.x, Mathf.Min(body.velocity.y, maxJumpSpeed), body.velocity.z);
                if (flipping && !cheapMode)
                {
                    body.AddTorque(new Vector3(-Time.fixedDeltaTime * 250, 0, 0));

                    // A flip ends once the nose has pointed backward (forward z below -0.75) and
                    // then forward again (above 0.8).
                    if (!completingFlip && transform.forward.z < -0.75f)
                    {
                        completingFlip = true;
                    }

                    if (completingFlip && transform.forward.z > 0.8f)
                    {
                        completingFlip = false;
                        body.angularVelocity = Vector3.zero;
                        flipping = false;
                    }
                }
            }

            
            // Turns the skin toward sideways motion, clamped to ±45 degrees and smoothed at a rate
            // of 15 per second.
            yaw = Mathf.Lerp(yaw, Mathf.Clamp(body.velocity.x, -45, 45), 15 * Time.fixedDeltaTime);
            currentSkin.transform.localRotation = Quaternion.Euler(0, yaw, 0);
        }

        // A z exactly 10 behind the camera matches neither branch and keeps the current mode.
        if (transform.position.z < The.gameCamera.transform.position.z - 10) //player has left level, delete racer to free memory & add speed
        {
            EnableCheapMode();
        }
        else if (transform.position.z > The.gameCamera.transform.position.z - 10)
        {
            DisableCheapMode();
        }
    }

    bool completingFlip;
    float flipStart;
    /// <summary>
    /// Skipped while flipping so the flip torque can turn the boat. Otherwise the nose follows the
    /// velocity in the y-z plane when moving forward faster than 3, and eases back to level when
    /// not.
    /// </summary>
    public override void RotationBehaviour()
    {
        if (!flipping)
        {
            var forwardDirection = body.velocity;
            if (body.velocity.magnitude > 3 && body.velocity.z > 0)
            {
                body.rotation = Quaternion.Lerp(body.rotation, Quaternion.LookRotation(new Vector3(0, body.velocity.y, body.velocity.z).normalized), 15 * Time.fixedDeltaTime);
                if (inAir)
                {
                    body.angularVelocity = Vector3.zero;
                }
            }
            else
            {
                body.rotation = Quaternion.Lerp(body.rotation, Quaternion.identity, 15 * Time.fixedDeltaTime);
            }
        }
    }


    public override void Landing()
    {
        base.Landing();
        ChangeDir();
        DetectCeiling();
    }


    public override void Crash(CrashType targetType, bool modifyCrashType = false)
    {
        if (cheapMode || !canCrash) return;
        base.Crash(targetType, modifyCrashType);
        if (positionText)
        {
            positionText.gameObject.SetActive(false);
        }
    }

    public override void Jump()
    {
        base.Jump();
        LeanTween.value(gameObject, val => direction = val, direction, 0, .5f);
        jumpPitch = Random.Range(-15f, 15f);
        // A flip needs the chance roll, speed above 20, canFlip, a jump not made from a ramp, and
        // full mode.
        if (Random.value < flipChance)
        {
            if (body.velocity.magnitude > 20 && canFlip && !rampJump && !cheapMode)
            {
                flipping = true;
                flipStart = Time.time;
            }
        }
    }

    void OnDestroy()
    {
        if (Application.isPlaying)
        {
            LeanTween.cancel(gameObject);
        }
    }

    void Update()
    {
        if (!cheapMode && positionText && !finishedTrack)
        {
            var maxDistance = 20f;
            var distance = Vector3.Distance(positionText.transform.position, The.gameCamera.transform.position);
            // Scale grows with squared distance and stays within 0.5 to 2. At 60 units: 3600/7500
            // + 0.35 = 0.83.
            var scalingDistance = Mathf.Clamp(distance * distance / (maxDistance * 375) + 0.35f, 0.5f, 2);
            positionText.transform.localScale = Vector3.one * scalingDistance;
            var textOriginalColor = positionText.color;
            // Fully visible up to 60 units from the camera, fading to invisible at 80.
            var alpha = Mathf.Clamp01(4f - distance / maxDistance);
            positionText.color = new Color(textOriginalColor.r, textOriginalColor.g, textOriginalColor.b, alpha);
            if (positionTextOutline)
            {
                positionTextOutline.text = positionText.text;
                var textOutlineOriginalColor = positionTextOutline.color;
                positionTextOutline.color = new Color(textOutlineOriginalColor.r, textOutlineOriginalColor.g, textOutlineOriginalColor.b, alpha);
            }

            if (positionTextOutline2 != null)
            {
                positionTextOutline2.text = positionText.text;
            }
        }

        if (!finishedTrack)
        {
            if (transform.position.z > The.world.finishPosition)
            {
                CrossFinishline();
            }

            if (The.gameLogic.gameState == GameState.Gameplay && The.player.transform.position.z - 250 > transform.position.z)
            {
                The.gameLogic.pawns.Remove(this);
                Destroy(gameObject);
            }
        }
    }

    public override void CrossFinishline()
    {
        base.CrossFinishline();
        normalSpeed = 0;
        LeanTween.value(gameObject, val => direction = val, direction, 0, .5f);
    }

    public override void ToggleRewardObject(bool toggle)
    {
        base.ToggleRewardObject(toggle);
        if (positionText)
        {
            // The label hides while the reward object shows, and reappears when it is hidden.
            positionText.gameObject.SetActive(!toggle);
        }
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        if (positionText)
        {
            positionText.transform.rotation = The.gameCamera.transform.rotation;
        }
    }

    public override void SetPosition(int newPos)
    {
        base.SetPosition(newPos);
        if (positionText)
        {
            positionText.text = The.gameUI.placeTexts[newPos];
        }
    }

    protected override void OnCollisionEnter(Collision collision)
    {
        base.OnCollisionEnter(collision);
        // Any collision cancels an unfinished flip and stops its spin.
        if (flipping)
        {
            completingFlip = false;
            body.angularVelocity = Vector3.zero;
            flipping = false;
        }
    }
}
