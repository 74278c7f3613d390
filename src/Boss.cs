/*
 * Drives a boss racer that stays ahead of the player for the first part of a level and throws
 * obstacles and items back at them. StartMoving launches the ThrowingSequence coroutine, and
 * CrossFinishline stops it. That coroutine plays pattern segments, either drawn from a shuffle bag
 * or taken in list order, and hands each throw to ThrowObject. FixedUpdate pulls the boss toward a
 * target distance ahead of the camera until the player's progress reaches unpassablePoint. The
 * shuffle bag copies patternList, so RegeneratePatternList must run before the sequence starts for
 * boss-level extras to take part.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rennotra.Math;
using UnityEngine;

public class Boss : BotBoat
{
    /// <summary>
    /// Fraction of the level, as player z over level length, before which the boss is held ahead.
    /// StartMoving replaces it with Var.GetBossUnpassableValue().
    /// </summary>
    private float unpassablePoint = 0.5f;
    /// <summary>
    /// Segments not yet used in the current randomized round. Each pick is removed, and the bag is
    /// refilled from patternList once it is empty.
    /// </summary>
    private List<BossData.AiPatternSegment> patternShuffleBag = new List<BossData.AiPatternSegment>();
    private List<BossData.AiPatternSegment> patternList = new List<BossData.AiPatternSegment>();
    [Header("Boss")]
    public BossData data;

    /// <summary>
    /// Kept so CrossFinishline can stop the throwing loop; it stays null if StartMoving never ran.
    /// </summary>
    private Coroutine throwingCoroutine;
    /// <summary>
    /// Secondary-currency items thrown so far, checked against data.maxGemDrops.
    /// </summary>
    private int droppedGems;

    protected override void Awake()
    {
        base.Awake();
        // BotBoat.Crash returns early when canCrash is false, so the boss never crashes.
        canCrash = false;
        Debug.LogError("The current boss level is: " + Var.bossLevel);
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        if (The.gameLogic.gameState == GameState.Gameplay)
        {
            var clampedPosition = transform.position;
            // This copy is read before the move and written back at the end of the step.
            clampedPosition.x = Mathf.Clamp(clampedPosition.x, -4.5f, 4.5f);
            var playerLevelCompletion = The.player.transform.position.z / Var.levelCompleteDistance;
            if (playerLevelCompletion < unpassablePoint)
            {
                //if the boss is falling behind the camera do a small catch-up boost
                if (transform.position.z < The.gameCamera.transform.position.z - 1)
                {
                    //hard catch-up
                    clampedPosition.z = The.gameCamera.transform.position.z;
                    body.velocity = new Vector3(0, 0, The.player.body.velocity.z + 5);
                }

                //move to X km above the player
                var desiredZPosition = The.gameCamera.transform.position.z + Var.GetBossDistance() * (1 - playerLevelCompletion);
                var currentDirection = new Vector3(0, 0, desiredZPosition - transform.position.z);
                // This reduces to currentDirection, so each step covers the distance to the target
                // times GetBossDistancePower times the step time. The approach slows as the boss
                // nears the target.
                var velocity = transform.position + currentDirection - transform.position;
                body.MovePosition(transform.position + velocity * Var.GetBossDistancePower() * Time.fixedDeltaTime);
            }
            // Writes back the position read at the start of the step with x clamped. After a hard
            // catch-up, z is the camera's z.
            transform.position = clampedPosition;
        }
    }

    protected override void SetFlipChance()
    {
        flipChance = 1;
    }

    protected override void SetupSpeed()
    {
        // Lerp clamps the multiplier to 0..1: 0 gives a speed of 1, and 1 gives the player's fast
        // speed plus 15. With the player at 40 and a multiplier of 0.5: 1 + 0.5 × 54 = 28.
        baseFastSpeed = Mathf.Lerp(1, The.player.baseFastSpeed + 15, Var.GetBossSpeedMultiplier());
    }

    public override void StartMoving()
    {
        base.StartMoving();
        throwingCoroutine = StartCoroutine(ThrowingSequence());

        ToggleRewardObject(true);
        body.velocity = new Vector3(0, 0, 20); //kick the boss off the start line
        unpassablePoint = Var.GetBossUnpassableValue();
        Audio.PlayClip(currentSkin.startBoostSound);
    }

    public override void CrossFinishline()
    {
        base.CrossFinishline();
        if (throwingCoroutine != null)
        {
            StopCoroutine(throwingCoroutine);
        }
    }


    public override void GenerateSkin()
    {
        if (Var.currentBoss != null)
        {
            SetSkin(Var.currentBoss.skin);
        }
    }

    private IEnumerator ThrowingSequence()
    {
        RegeneratePatternShuffleBag();
        Curves.CreateSmoothCurve();
        // Scales every cooldown and pause: above 1 the boss throws more slowly, below 1 more
        // quickly.
        var throwRateMultiplier = Var.GetBossThrowMultiplier();
        yield return new WaitForSeconds(3);
        while (The.gameLogic.gameState == GameState.Gameplay)
        {
            if (data.randomize) //pull a random pattern from the shuffle bag
            {
                var randomId = Random.Range(0, patternShuffleBag.Count);
                var shuffleBagItem = patternShuffleBag[randomId];
                // Integer Random.Range excludes its upper bound. A throwCount of 10 with 3 added
                // gives 10 to 12 throws; with 0 added it gives exactly throwCount.
                var throwCount = Random.Range(shuffleBagItem.throwCount, shuffleBagItem.throwCount + shuffleBagItem.addedRandomThrowCount);
                for (var i = 0; i < throwCount; i++) //throw based on randomized pattern
                {
                    // A rejected throw still uses up one of the count and costs no wait. A boss
                    // that is out of position therefore runs through the whole segment within one
                    // frame.
                    if (ThrowObject(patternShuffleBag[randomId]))
                    {
                        // Float Random.Range includes both ends, and the clamp keeps every
                        // cooldown at 0.1 s or more.
                        var throwCooldown = Mathf.Clamp(Random.Range(shuffleBagItem.throwGapTime, shuffleBagItem.throwGapTime + shuffleBagItem.addedRandomThrowGapTime)
                                                        * throwRateMultiplier, 0.1f, float.PositiveInfinity);
                        yield return new WaitForSeconds(throwCooldown);
                    }
                }

                // The pause is read before RemoveAt, because RemoveAt shifts the bag and randomId
                // would then point at another segment.
                var pause = GetPatternPause(patternShuffleBag[randomId]);
                patternShuffleBag.RemoveAt(randomId);

                if (patternShuffleBag.Count == 0)
                {
                    RegeneratePatternShuffleBag(); //refill the pattern shuffle bag
                }

                yield return new WaitForSeconds(pause * throwRateMultiplier);
            }
            else //go trough the pattern list one by one
            {
                foreach (var patternSegment in patternList)
                {
                    var shuffleBagItem = patternSegment;
                    var throwCount = Random.Range(shuffleBagItem.throwCount, shuffleBagItem.throwCount + shuffleBagItem.addedRandomThrowCount);
                    for (var i = 0; i < throwCount; i++) //throw based on randomized pattern
                    {
                        if (ThrowObject(shuffleBagItem))
                        {
                            var throwCooldown = Mathf.Clamp(Random.Range(shuffleBagItem.throwGapTime, shuffleBagItem.throwGapTime + shuffleBagItem.addedRandomThrowGapTime)
                                                            * throwRateMultiplier, 0.1f, float.PositiveInfinity);
                            yield return new WaitForSeconds(throwCooldown);
                        }
                    }

                    // Clamped to at least 0.1 s, so even a zero pause waits before the next
                    // segment.
                    var pause = Mathf.Clamp(GetPatternPause(shuffleBagItem) * throwRateMultiplier, 0.1f, float.PositiveInfinity);
                    yield return new WaitForSeconds(pause);
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Returns false only when the boss is out of position or the gem cap is reached. When the
    /// ground condition skips the throw it still returns true, so the caller waits the cooldown
    /// anyway.
    /// </summary>
    private bool ThrowObject(BossData.AiPatternSegment segment)
    {
        // No throw if the boss is behind the player, if it is more than GetBossDistance() - 2 from
        // the camera in z, or if the player's forward speed is below 10.
        if (transform.position.z < The.player.transform.position.z || Mathf.Abs(transform.position.z - The.gameCamera.transform.position.z) > Var.GetBossDistance() - 2
            || The.player.body.velocity.z < 10)
        {
            return false;
        }


        var stateMatches = true;
        switch (segment.groundedState)
        {
            case BossData.AiPatternSegment.GroundCondition.Grounded:
                stateMatches = grounded;
                break;
            case BossData.AiPatternSegment.GroundCondition.InAir:
                stateMatches = !grounded;
                break;
        }

        if (stateMatches)
        {
            if (segment.throwItem)
            {
                if (segment.throwItem is CurrencyItem && ((CurrencyItem) segment.throwItem).type == CurrencyType.Secondary)
                {
                    if (droppedGems >= data.maxGemDrops)
                    {
                        // Returning here also skips the obstacle part of the segment.
                        return false;
                    }
                    droppedGems++;
                }
                Instantiate(segment.throwItem, transform.position + new Vector3(0, 0.5f, -1), Quaternion.identity);
            }


            if (segment.throwObstacle)
            {
                var throwDir = Quaternion.LookRotation((The.player.transform.position - transform.position).normalized) * Vector3.forward;
                // Mostly removes the forward part of the throw. A boss straight ahead of the
                // player gives (0,0,-1), which ends as a z of only -4 after the ×40.
                throwDir.z *= 0.1f;
                // Integer ranges: sideways jitter of -5 to 4 and upward push of 5 to 9.
                var throwVector = throwDir * 40 + new Vector3(Random.Range(-5, 5), Random.Range(5, 10), 0);
                var throwRotation = segment.throwObstacle.transform.rotation;
                if (segment.randomizeRotation)
                {
                    throwRotation = Random.rotation;
                }

                var obs = Instantiate(segment.throwObstacle, transform.position + segment.offset, throwRotation);
                obs.pushPawnsOnCollision = false;

                obs.Throw(throwVector, Random.insideUnitSphere.normalized * Random.Range(5, 10));

                if (obs.anim)
                {
                    obs.anim.SetTrigger("Appear");
                }

                // Stops the boss's own capsule from colliding with what it just threw.
                foreach (var collider in obs.GetComponents<Collider>())
                {
                    Physics.IgnoreCollision(capsuleCollider, collider);
                }
            }
        }

        return true;
    }

    public void RegeneratePatternList()
    {
        patternList = data.aiPattern.ToList();
        if (Var.bossLevel > 1) //add one extra segment per boss level
        {
            // Adds one extra segment per level above 1, capped at the number of extras. Level 3
            // with 5 extras adds the first 2; level 10 adds all 5.
            var extraCount = Mathf.Clamp(Var.bossLevel - 1, 0, data.extraPatterns.Length);
            for (var i = 0; i < extraCount; i++)
            {
                patternList.Add(data.extraPatterns[i]);
            }
        }
    }

    private void RegeneratePatternShuffleBag()
    {
        // A copy, so removals in the randomized loop leave patternList intact.
        patternShuffleBag = new List<BossData.AiPatternSegment>(patternList);
    }

    private float GetPatternPause(BossData.AiPatternSegment segment)
    {
        // Inclusive float range: a pause of 2 with 1 added gives 2 to 3 s.
        return Random.Range(segment.pause, segment.pause + segment.addedRandomPause);
    }

    /// <summary>
    /// The boss destroys any obstacle it hits instead of crashing. Effects are spawned only when
    /// the collision reports contact points.
    /// </summary>
    public override void ObstacleCollision(Collision collision, Obstacle obstacle)
    {
        if (!obstacle) return;
        Destroy(obstacle.gameObject);
        if (collision.contactCount > 0)
        {
            var p = collision.contacts[0].point;
            Instantiate(The.resources.effects.obstacleExplosion, p, Quaternion.identity);
            var s = Audio.PlayClipAt(The.resources.sounds.obstacleDestruction, p);
            if (s.source)
            {
                s.source.minDistance = 10;
                s.source.maxDistance = 40;
            }
        }

        // Replaces the boss's velocity with the negated relative velocity of the collision.
        body.velocity = -collision.relativeVelocity;
    }
}
