/*
 * Runs one racer in a race: it tracks the surface under it, keeps it on water, steers and propels
 * its body, and animates its skin and effects. FixedUpdate first casts a ray down onto the track
 * to find the surface height. It then pins the racer to water, detects take-off and reads the
 * front and back ground rays. Next it updates wave particles, crash slowdown, the steering and
 * roll visuals, and the bob spring, and last it eases speed and applies the forward force.
 * OnCollisionEnter handles landing, ramp launches, crashes and impact feedback, while Crash
 * switches the body to free-tumbling physics. SetSkin must run before FixedUpdate, which reads
 * currentSkin without a null check, and StartMoving supplies the speeds, which stay zero until
 * then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Pawn : MonoBehaviour
{
	// values
	public bool cheapMode;
	public int racePosition;
	public bool inAir;
	/// <summary>
	/// World z from which GetForceSpeed measures the distance bonus. For the player it is set in
	/// Start and again on every hard hit against a track side.
	/// </summary>
	internal float boostCancelDistance;
	internal float normalSpeed;
	internal float fastSpeed;
	internal float speed;
	/// <summary>
	/// Flat amount added to the force speed in GetForceSpeed, after the multiplier.
	/// </summary>
	internal float perfectBoost;
	/// <summary>
	/// Steering yaw in degrees. FixedUpdate zeroes it while canMove is false and clamps it to plus
	/// or minus maxAngle before the force is built.
	/// </summary>
	internal float direction;
	internal bool accelerating;
	internal bool grounded;
	internal double distance;
	internal int flipCount;
	/// <summary>
	/// Keeps the last nonzero flipCount when ResetFlipCount clears the counter.
	/// </summary>
	internal int preCrashFlipCount;
	internal bool reviving;
	internal bool canCrash = true;
	internal bool finishedTrack;

	// references
	internal Rigidbody body;
	internal CapsuleCollider capsuleCollider;

	// game variables
	public static float baseNormalSpeed = 6;
	public static int maxAngle = 60;
	public static float drag = 1.52f;
	/// <summary>
	/// Units per second that speed moves toward its target. At a fixed step of 0.02 s it can change
	/// by 23.52 per step, so a target of 7 is reached in one step.
	/// </summary>
	public static float acceleration = 1176;
	public static float speedMultiplier = 6;
	/// <summary>
	/// Largest extra multiplier GetForceSpeed adds once the racer is a full
	/// Var.levelCompleteDistance past boostCancelDistance.
	/// </summary>
	public static float distanceBoostMax = 2.5f;

	// graphics
	public float infoPointHeight = 1.6f;
	internal float enginePitchMinimum = 1;
	internal float enginePitchIncrease = 0.75f;

	// particles
	public float particleAmount = 1;

	// references
	public Transform front;
	public Transform back;
	[Header("Graphics")]
	public Transform infoPoint;
	public Transform pivot;
	public Transform contents;
	public Transform graphicsHolder;
	public Transform localParticleSpace;
	public MeshRenderer shadow;
	public ParticleSystem sinkingParticles;
	public ParticleSystem backWaveParticles;
	public ParticleSystem[] boostParticles;
	public ParticleSystem[] specialBoostParticles;
	internal RewardObject rewardObject;

	// game variables
	internal bool canStartRot = true;
	internal bool canMove = true;
	internal bool canBob = true;
	internal float maxJumpSpeed = 16;

	// skins
	internal ShipSkin currentSkin;

	// audio
	[Header("Audio")]
	public GameSound waterSource;

	// graphics
	internal float yOffset;
	internal Vector3 bob;
	/// <summary>
	/// Velocity of the bob spring, integrated into bob each fixed step. Landing impacts kick it in
	/// OnCollisionEnter.
	/// </summary>
	internal Vector3 bobSpeed;
	internal FrontWaveEffect frontWaveParticles;

	internal bool frontGrounded;
	internal bool backGrounded;
	internal bool firstLanded;
	internal float roll;
	internal float pitch;
	internal float yaw;

	internal bool canFlip;

	internal CrashType crashType;
	internal bool crashed;

	internal float Xdamp;

	internal bool rampJump;

	/// <summary>
	/// World y of the surface found by the downward ray, or 0 when nothing is hit and the racer is
	/// below its radius.
	/// </summary>
	internal float groundHeight;
	internal Vector3 groundNormal;

	/// <summary>
	/// Ramp the racer is touching. While it is set, RotationBehaviour locks pitch to the ramp and
	/// the forward force is pitched with the body.
	/// </summary>
	internal JumpRamp currentJumpRamp;

	public float baseFastSpeed = 7;

	/// <summary>
	/// Sinking is the only type with special handling in FixedUpdate's ground pinning, in
	/// LateUpdate and in DetectCeiling.
	/// </summary>
	public enum CrashType
	{
		None = 0,
		Generic = 1,
		Sinking = 2,
	}

	public enum SpecificCrashType
	{
		None = 0,
		SolidCrash = 1,
		ObstacleCrash = 2,
		Sinking = 3,
	}

	/* The unity methods */
	protected virtual void Awake()
	{
		capsuleCollider = GetComponent<CapsuleCollider>();
		body = GetComponent<Rigidbody>();
		distance = 0;
	}

	protected virtual void Start()
	{
		// The racer registers itself here, and OnDestroy removes it again.
		The.gameLogic.pawns.Add(this);
		if (this == The.player)
		{
			boostCancelDistance = transform.position.z;
		}

		// Other level types create no reward object, so ToggleRewardObject must not be reached for
		// them.
		switch (The.world.currentlevel.type)
		{
			case LevelData.Type.Normal:
				GenerateRewardObject(The.resources.prefabs.crownPawnReward);
				break;

			case LevelData.Type.Boss:
				GenerateRewardObject(The.resources.prefabs.tokenPawnReward);
				break;
		}
	}

	protected virtual void FixedUpdate()
	{
		if (!cheapMode)
		{
			RaycastHit groundHit;
			// The ray starts 1000 units above the racer and runs 2000 units down, so it finds the
			// topmost solid surface whether the racer is above or below it.
			if (Physics.Raycast(transform.position + new Vector3(0, 1000, 0), Vector3.down, out groundHit, 2000, The.gameLogic.solidLayers))
			{
				bool hitWater = false;
				TrackPiece groundPiece = groundHit.collider.GetComponent<TrackPiece>();
				if (groundPiece && groundPiece.isWater)
				{
					hitWater = true;
				}

				groundHeight = groundHit.point.y;
				groundNormal = groundHit.normal;

				// This only acts when the racer's center has dropped below the surface plus its
				// radius. Only water pushes it back up, while solid ground is left to the physics
				// engine.
				if (crashType != CrashType.Sinking && transform.position.y < groundHeight + capsuleCollider.radius)
				{
					if (hitWater)
					{
						// A wreck that reaches water switches to sinking. Passing true lets Crash
						// run even though crashed is already set.
						if (crashed && crashType != CrashType.Sinking)
						{
							Crash(CrashType.Sinking, true);
						}

						transform.position = groundHit.point + new Vector3(0, capsuleCollider.radius, 0);

						// Only a fall faster than 10 down is cancelled, so a slower descent keeps
						// pressing into the water.
						if (body.velocity.y < -10)
						{
							Vector3 newVel = body.velocity;
							newVel.y = 0;
							body.velocity = newVel;
						}
					}
				}
			}
			else if (transform.position.y < capsuleCollider.radius)
			{
				// With no surface under the racer, y = 0 acts as the floor.
				groundHeight = 0;
				if (crashType != CrashType.Sinking)
				{
					Vector3 newPos = transform.position;
					newPos.y = capsuleCollider.radius;
					transform.position = newPos;

					Vector3 newVel = body.velocity;
					newVel.y = 0;
					body.velocity = newVel;
				}
			}

			// The racer counts as airborne once its center is more than one capsule height above
			// the ground. Jump only fires if it is rising faster than 0.2, and only collisions or
			// Landing clear inAir.
			if (transform.position.y > groundHeight + capsuleCollider.height && !inAir)
			{
				inAir = true;
				if (!crashed && body.velocity.y > 0.2f)
				{
					Jump();
				}
			}

			RotationBehaviour();

			if (waterSource != null && waterSource.source)
			{
				// The water sound plays only while the racer is on the surface and the game is not
				// over.
				waterSource.source.enabled = !inAir && The.gameLogic.gameState != GameState.GameOver && The.gameLogic.gameState != GameState.GameOverCoinsCollected;
			}

			float groundCheckDistance = 1;
			RaycastHit hit;

			// A one-unit ray along the racer's down axis. The transform.up.y check means an
			// upside-down racer never counts as grounded.
			backGrounded = Physics.Raycast(back.position, -transform.up, out hit, groundCheckDistance, The.gameLogic.groundLayers) && transform.up.y > 0;
			if (backGrounded && !currentJumpRamp)
			{
				currentJumpRamp = hit.collider.gameObject.GetComponent<JumpRamp>();
			}

			// The back wake needs acceleration, water under the back point and a racer ahead of
			// the camera. At this point hit still holds the back ray's result.
			if (backWaveParticles != null && backGrounded && accelerating && transform.position.z > The.gameCamera.transform.position.z && hit.collider && UnityExtensions.Contains(The.gameLogic.waterLayer, hit.collider.gameObject.layer))
			{
				if (!backWaveParticles.isPlaying)
				{
					backWaveParticles.Play();
				}
				else
				{
					var backWaveEmission = backWaveParticles.emission;
					// Emission follows forward speed: at z velocity 7 and particleAmount 1 the
					// rate is 70 per second. The rate is only updated once the system is already
					// playing.
					backWaveEmission.rateOverTime = body.velocity.z * 10 * particleAmount;
				}
			}
			else if (backWaveParticles.isPlaying)
			{
				backWaveParticles.Stop();
			}

			frontGrounded = Physics.Raycast(front.position, -transform.up, out hit, groundCheckDistance, The.gameLogic.groundLayers) && transform.up.y > 0;
			if (frontGrounded && !currentJumpRamp)
			{
				currentJumpRamp = hit.collider.gameObject.GetComponent<JumpRamp>();
			}

			// The front wave is created on the first contact with water and placed at the skin's
			// front anchors. Later frames only drive its emission.
			if (frontGrounded && hit.collider && UnityExtensions.Contains(The.gameLogic.waterLayer, hit.collider.gameObject.layer))
			{
				if (!frontWaveParticles)
				{
					frontWaveParticles = Instantiate(The.resources.effects.frontWave, transform);
					frontWaveParticles.transform.SetParent(pivot);
					frontWaveParticles.transform.localPosition = Vector3.zero;
					frontWaveParticles.transform.localRotation = Quaternion.identity;
					frontWaveParticles.SetParticleColor(The.world.particleGradient);

					if (currentSkin.frontLeft)
					{
						frontWaveParticles.leftParticles.transform.localPosition = currentSkin.frontLeft.localPosition;
					}
					if (currentSkin.frontRight)
					{
						frontWaveParticles.rightParticles.transform.localPosition = currentSkin.frontRight.localPosition;
					}
					frontWaveParticles.middleParticles.transform.localScale = currentSkin.front.localScale;
				}
				else
				{
					foreach (ParticleSystem particles in frontWaveParticles.particleSystems)
					{
						if (!particles.isPlaying)
						{
							particles.Play();
						}
						else
						{
							var emission = particles.emission;
							float flatSpeed = new Vector2(body.velocity.x, body.velocity.z).magnitude;
							if (flatSpeed > 3)
							{
								// Below a flat speed of 3 nothing is emitted. Above it the rate
								// rises linearly to 32 × particleAmount at fastSpeed; for example,
								// fastSpeed 7 and flat speed 5 give 0.5, which gives 16.
								float speedFactor = Mathf.InverseLerp(3, fastSpeed, flatSpeed);
								emission.rateOverTime = Mathf.Lerp(0, 32 * particleAmount, speedFactor);
							}
							else
							{
								emission.rateOverTime = 0;
							}
						}
					}
				}
			}
			else if (frontWaveParticles)
			{
				foreach (ParticleSystem particles in frontWaveParticles.particleSystems)
				{
					if (particles.isPlaying)
					{
						particles.Stop();
					}
				}
				// Destroying after 2 s lets the stopped particles fade, and unparenting leaves
				// them where they are. Clearing the field makes the next water contact build a new
				// wave.
				Destroy(frontWaveParticles.gameObject, 2);
				frontWaveParticles.transform.SetParent(null);
				frontWaveParticles = null;
			}

			if (crashed)
			{
				switch (crashType)
				{
					case CrashType.Generic:
						// Horizontal and upward velocity decay at 2 per second, but downward y is
						// left alone so the wreck still falls.
						Vector3 slowDown = body.velocity;
						if (body.velocity.y < 0)
						{
							slowDown.y = 0;
						}
						body.velocity -= slowDown * 2 * Time.fixedDeltaTime;
						break;

					case CrashType.Sinking:
						if (transform.position.y > groundHeight + capsuleCollider.height * 0.5f)
						{
							Vector3 newPos = transform.position;
							newPos.y = capsuleCollider.height * 0.5f;
							transform.position = newPos;
						}

						if (sinkingParticles)
						{
							// The rotation is reset every step so the splash stays upright while
							// the body tumbles. It sits at a fixed world y of -0.25 under the
							// racer.
							sinkingParticles.transform.rotation = Quaternion.identity;
							sinkingParticles.transform.position = new Vector3(transform.position.x, -0.25f, transform.position.z);
							if (!sinkingParticles.isPlaying)
							{
								sinkingParticles.Play();
							}
							else
							{
								var sinkingEmission = sinkingParticles.emission;
								// Emission falls from 100 with the racer at groundHeight + radius
								// to 0 once it is one unit below the surface.
								sinkingEmission.rateOverTime = Mathf.InverseLerp(groundHeight - 1, groundHeight + capsuleCollider.radius, transform.position.y) * 100;
							}
						}
						break;

					case CrashType.None:
						break;
				}

				// A wreck's yaw and roll visuals settle back to zero.
				yaw = Mathf.Lerp(yaw, 0, 4 * Time.fixedDeltaTime);
				roll = Mathf.Lerp(roll, 0, 4 * Time.fixedDeltaTime);
			}
			else
			{
				if (!canMove)
				{
					direction = 0;
				}

				// The visual yaw follows steering quickly, at rate 20 compared with 4 for
				// settling.
				yaw = Mathf.Lerp(yaw, direction, 20 * Time.fixedDeltaTime);

				if (!inAir && backGrounded && frontGrounded)
				{
					Vector3 localVelocity = graphicsHolder.InverseTransformDirection(body.velocity);
					// Roll leans into sideways velocity measured in graphicsHolder space, doubled
					// and clamped. For example, a local x of 10 gives 20°, and 30 gives 60,
					// clamped to 45.
					roll = Mathf.Lerp(roll, Mathf.Clamp(localVelocity.x * 2, -45, 45), 10 * Time.fixedDeltaTime);
				}
				else
				{
					roll = Mathf.Lerp(roll, 0, 4 * Time.fixedDeltaTime);
					// Losing either ground contact forgets the ramp.
					currentJumpRamp = null;
				}
			}

			// The spring is damped harder in the air and hardest on a wreck, so the bob dies out
			// faster.
			float bobDamping = 7;
			if (inAir)
			{
				bobDamping = 10;
			}
			else if (crashed)
			{
				bobDamping = 30;
			}

			if (canBob)
			{
				// The bob is a spring with stiffness 100 pulling back to zero. Its offset is
				// scaled by the skin's bobFactor when the visuals are placed.
				bobSpeed += -bob * 100 * Time.fixedDeltaTime;
				bobSpeed -= bobSpeed * bobDamping * Time.fixedDeltaTime;
				bob += bobSpeed * Time.fixedDeltaTime;

				if (inAir)
				{
					// Inside FixedUpdate, Time.deltaTime returns the fixed step, so this rate
					// matches the others.
					yOffset = Mathf.Lerp(yOffset, 0, 10 * Time.deltaTime);
				}
				else
				{
					yOffset = Mathf.Lerp(yOffset, currentSkin.yOffset, 10 * Time.deltaTime);
				}

				graphicsHolder.position = transform.position + bob * currentSkin.bobFactor + transform.rotation * new Vector3(0, yOffset, 0);
			}

			// The skin shows the body rotation plus the visual yaw and roll. graphicsHolder and
			// pivot copy it, so the front wave, which is parented to pivot, turns with the
			// steering.
			currentSkin.transform.rotation = transform.rotation * Quaternion.Euler(new Vector3(0, yaw, roll));
			graphicsHolder.rotation = currentSkin.transform.rotation;
			pivot.rotation = currentSkin.transform.rotation;

			// The clamp runs after the yaw visual but before the force below uses direction.
			direction = Mathf.Clamp(direction, -maxAngle, maxAngle);

			// The info point stays upright above the racer and carries the reward object.
			infoPoint.position = transform.position + new Vector3(0, infoPointHeight, 0);
			infoPoint.rotation = Quaternion.identity;
		}

		if (!crashed)
		{
			if (currentSkin && !cheapMode)
			{
				currentSkin.animator.SetBool("Grounded", !inAir && !crashed);
				currentSkin.animator.SetBool("Driving", accelerating);
				currentSkin.animator.SetFloat("Speed", body.velocity.z * 0.1f);
				currentSkin.animator.SetFloat("FlipSpeed", Mathf.Abs(body.angularVelocity.x * 0.15f));
			}

			if (inAir)
			{
				grounded = false;
				// Upward speed in the air is capped at maxJumpSpeed.
				body.velocity = new Vector3(body.velocity.x, Mathf.Min(body.velocity.y, maxJumpSpeed), body.velocity.z);
			}

			float targetSpeed = normalSpeed;
			if (accelerating)
			{
				currentSkin.AddFanSpeed(1000);
				targetSpeed = fastSpeed;
			}

			// When the game ends in any way other than a crash, the target is zero, so racers slow
			// to a stop.
			if (The.gameLogic.gameState == GameState.GameOver && The.gameLogic.gameOverType != GameOverType.Crash)
			{
				targetSpeed = 0;
			}

			speed = Mathf.MoveTowards(speed, targetSpeed, Time.fixedDeltaTime * acceleration);
		}

		// An AI racer in the air gets no force or drag. The player and racers in cheap mode always
		// do.
		if (!inAir || this == The.player || cheapMode)
		{
			if (canMove && !crashed)
			{
				// On the ground, force is only applied while the back point touches the surface.
				if (inAir || backGrounded || cheapMode)
				{
					float forcePitch = 0;
					if (currentJumpRamp)
					{
						// On a ramp the force takes the body's pitch, so it pushes along the
						// slope.
						forcePitch = transform.eulerAngles.x;
					}

					Vector3 force = Quaternion.Euler(forcePitch, direction, 0) * new Vector3(0, 0, GetForceSpeed());

					if (!inAir || accelerating)
					{
						// Velocity shrinks by drag × dt each step. At dt 0.02 that is about 3
						// percent.
						body.velocity -= body.velocity * drag * Time.fixedDeltaTime;
					}

					// While the player coasts in the air, only vertical speed is damped.
					if (The.player && inAir && !accelerating)
					{
						body.velocity -= new Vector3(0, body.velocity.y * drag * Time.fixedDeltaTime, 0);
					}

					body.AddForce(force * Time.fixedDeltaTime);
				}
			}
		}

		if (cheapMode)
		{
			// Cheap mode runs after the force, so its height pin and sideways reset win.
			CheapMode();
		}
	}

	protected virtual void LateUpdate()
	{
		if (shadow)
		{
			// The shadow is shown only for an airborne racer ahead of the camera that is not
			// sinking and not in cheap mode.
			if (inAir && transform.position.z > The.gameCamera.transform.position.z && !cheapMode && crashType != CrashType.Sinking)
			{
				if (!shadow.gameObject.activeSelf)
				{
					shadow.gameObject.SetActive(true);
				}
			}
			else if (shadow.gameObject.activeSelf)
			{
				shadow.gameObject.SetActive(false);
			}

			if (shadow.gameObject.activeInHierarchy)
			{
				Vector3 shadowPos = transform.position;
				// The shadow sits 0.3 above the last sampled surface and faces along the inverted
				// surface normal. It keeps its old rotation if no normal was ever recorded.
				shadowPos.y = groundHeight + 0.3f;
				shadow.transform.position = shadowPos;

				if (groundNormal != Vector3.zero)
				{
					shadow.transform.rotation = Quaternion.LookRotation(-groundNormal, Vector3.up);
				}
			}
		}
	}

	/* The normal methods */
	/* Movement */
	internal void CheapMode()
	{
		// Cheap mode replaces ground sensing with a fixed height of one radius and forward-only
		// motion.
		Vector3 newPos = transform.position;
		newPos.y = capsuleCollider.radius;
		transform.position = newPos;
		body.velocity = new Vector3(0, 0, body.velocity.z);
	}

	public void EnableCheapMode()
	{
		if (cheapMode)
		{
			return;
		}
		cheapMode = true;
		// Hiding contents while cheap mode is on skips the rendering work. Repeated calls have no
		// effect.
		contents.gameObject.SetActive(false);
	}

	public void DisableCheapMode()
	{
		if (!cheapMode)
		{
			return;
		}
		cheapMode = false;
		contents.gameObject.SetActive(true);
	}

	private float GetForceSpeed()
	{
		// The bonus rises linearly from 0 to 2.5 over Var.levelCompleteDistance past
		// boostCancelDistance, and it is 0 behind that point. For example, halfway along with
		// speed 7 the result is 7 × (6 + 1.25) = 50.75 plus perfectBoost.
		float offsetFromCancelPoint = Mathf.Lerp(0, Pawn.distanceBoostMax, Mathf.Clamp01((transform.position.z - boostCancelDistance) / Var.levelCompleteDistance));
		return speed * (Pawn.speedMultiplier + offsetFromCancelPoint) + perfectBoost;
	}

	private void CollideWithTrackSide()
	{
		if (inAir)
		{
			return;
		}

		float trackWidth = Var.trackWidth * 0.5f;
		Vector3 newPos = transform.position;
		Vector3 newVel = body.velocity;

		// Mathf.Sign returns 1 for 0, so a racer exactly at center goes to the right edge.
		float normalizedRelativePos = Mathf.Sign(transform.position.x);

		if (inAir)
		{
			newPos.x = (trackWidth) * normalizedRelativePos;
			newVel.x = 0;
		}
		else
		{
			newPos.x = (trackWidth) * normalizedRelativePos;

			// Only motion pushing outward is reflected, at a fifth of the speed. Steering toward
			// that wall is cancelled as well.
			if ((normalizedRelativePos < 0 && body.velocity.x < 0) || (normalizedRelativePos > 0 && body.velocity.x > 0))
			{
				if ((direction < 0 && normalizedRelativePos < 0) || (direction > 0 && normalizedRelativePos > 0))
				{
					direction = 0;
				}

				newVel.x *= -0.2f;
			}
		}

		transform.position = newPos;
		body.velocity = newVel;
	}

	public virtual void StartMoving()
	{
		normalSpeed = Pawn.baseNormalSpeed;
		// fastSpeed scales with the upgrade level in Var.speedLevel, and Jump refreshes it in the
		// same way.
		fastSpeed = baseFastSpeed * Var.GetSpeedMultiplier(Var.speedLevel);
		if (waterSource != null && waterSource.source)
		{
			// The source stays off here until FixedUpdate enables it while the racer is on the
			// surface.
			waterSource.source.enabled = false;
			waterSource.source.clip = The.resources.sounds.waterSound;
		}
	}

	internal void DetectCeiling()
	{
		int numOfChecks = 5;

		RaycastHit hit;
		float yOffset = capsuleCollider.height * 0.5f - capsuleCollider.radius;
		Vector3 lowerPos = transform.position + (transform.rotation * new Vector3(0, 0, -yOffset));
		Vector3 upperPos = transform.position + (transform.rotation * new Vector3(0, 0, yOffset));

		for (int i = 0; i < numOfChecks; i++)
		{
			// The samples run from the upper end (t = 1) toward the lower one in steps of 0.2,
			// stopping at 0.2, so the lower end itself is never cast from.
			float t = (float)(numOfChecks - i) / numOfChecks;
			// Each ray goes along the racer's up axis for one radius plus 0.1, and the first hit
			// ends the check with a crash.
			if (Physics.Raycast(Vector3.Lerp(lowerPos, upperPos, t), transform.up, out hit, capsuleCollider.radius + 0.1f, The.gameLogic.solidLayers))
			{
				TrackPiece hitPiece = GetTrackPiece(hit.collider.gameObject);
				if (hitPiece && hitPiece.isWater && hit.collider.gameObject != gameObject)
				{
					Crash(CrashType.Sinking);
				}
				else
				{
					Crash(CrashType.Generic);
				}

				return;
			}
		}
	}

	internal TrackPiece GetTrackPiece(GameObject obj)
	{
		// A TrackPieceCollider redirects to its owner piece. If it has no owner the result is
		// null, even if the object also carries a TrackPiece.
		var colliderComponent = obj.GetComponent<TrackPieceCollider>();

		TrackPiece newPiece = null;
		if (!colliderComponent)
		{
			newPiece = obj.GetComponent<TrackPiece>();
		}
		else if (colliderComponent.owner)
		{
			newPiece = colliderComponent.owner;
		}
		return newPiece;
	}

	/* Gameplay */
	public virtual void Crash(CrashType targetType, bool modifyCrashType = false)
	{
		// && binds tighter than ||. A normal call is ignored once crashed, a type change is
		// ignored if the type already matches, and nothing happens in cheap mode or when canCrash
		// is false.
		if (!modifyCrashType && crashed || (modifyCrashType && targetType == crashType) || cheapMode || !canCrash)
		{
			return;
		}
		rampJump = false;
		crashed = true;
		crashType = targetType;

		GameSound soundRef = null;

		currentSkin.animator.SetBool("Crashed", true);
		// The leader loses its reward object on crashing, as it does in SetPosition.
		if (racePosition == 1 && Var.tutorialCompleted)
		{
			ToggleRewardObject(false);
		}

		switch (crashType)
		{
			case CrashType.Generic:

				body.maxAngularVelocity = 15;
				body.angularDrag = 0.1f;
				// A random spin of 10 to 15 in a random direction, capped by maxAngularVelocity.
				body.angularVelocity = Random.insideUnitSphere.normalized * Random.Range(10, 15);

				soundRef = Audio.PlayClipAt(The.resources.sounds.crashing, transform.position, 1, 1, true, false);
				if (soundRef != null)
				{
					soundRef.source.minDistance = 7;
				}
				EnableCrashedPhysics();

				Instantiate(The.resources.effects.explosion, transform.position, Quaternion.identity);
				break;

			case CrashType.Sinking:
				EnableCrashedPhysics();
				shadow.gameObject.SetActive(false);
				GameEffect waterSplashRef = Instantiate(The.resources.effects.waterSplashBig, new Vector3(transform.position.x, groundHeight, transform.position.z), Quaternion.Euler(0, direction, 0));
				waterSplashRef.transform.SetParent(transform);
				waterSplashRef.SetParticleColor(The.world.particleGradient);

				Audio.PlayClipAt(The.resources.sounds.touchWater, transform.position, 1, 1, true, false);
				soundRef = Audio.PlayClipAt(The.resources.sounds.drowning, transform.position, 1, 1, true, false);
				if (soundRef != null)
				{
					soundRef.source.minDistance = 5;
				}

				// Heavy drag and a 70 percent cut in speed make a sinking racer stop quickly.
				body.angularDrag = 4;
				body.drag = 10;
				body.velocity *= 0.3f;
				break;

			case CrashType.None:
				break;
		}

		// After any crash, the wreck no longer collides with water meshes, so it can drop through
		// them.
		IgnoreWaterCollisions();
	}

	internal void IgnoreWaterCollisions()
    {
		// Every collider on the racer and its children is paired with every water piece's mesh
		// collider.
		Collider[] selfColliders = transform.GetComponentsInChildren<Collider>();

		foreach (TrackPiece waterPiece in The.world.waterPieces)
        { 
			foreach (Collider selfCollier in selfColliders)
            {
				Physics.IgnoreCollision(waterPiece.meshCollider, selfCollier);
            }
        }
    }

	internal void EnableCrashedPhysics()
	{
		// Removing the constraints lets the wreck tumble. When the skin has its own colliders,
		// they replace the capsule, and mass properties are recomputed for the new shape.
		body.constraints = RigidbodyConstraints.None;
		if (currentSkin.colliderHolder)
		{
			capsuleCollider.enabled = false;
			currentSkin.colliderHolder.SetActive(true);
			body.ResetCenterOfMass();
			body.ResetInertiaTensor();
		}
	}

	public virtual void Jump()
	{
		ResetFlipCount();
		// Flips are allowed only when the racer leaves the surface rising faster than 3. Otherwise
		// any spin is removed.
		if (body.velocity.y > 3)
		{
			canFlip = true;
		}
		else
		{
			canFlip = false;
			body.angularVelocity = Vector3.zero;
		}

		fastSpeed = baseFastSpeed * Var.GetSpeedMultiplier(Var.speedLevel);
	}

	internal void SetSkin(string newSkinName)
	{
		// This takes the first skin with a matching name. If none matches, the current skin stays.
		foreach (ShipSkin shipSkin in The.gameLogic.shipSkins)
		{
			if (shipSkin.name == newSkinName)
			{
				SetSkin(shipSkin);
				return;
			}
		}
	}

	internal void SetSkin(ShipSkin newSkin)
	{
		
		if (newSkin == null)
		{
			return;
		}

		if (currentSkin)
		{
			Destroy(currentSkin.gameObject);
		}

		// The old instance is destroyed, and the new one is attached at identity under
		// graphicsHolder.
		currentSkin = Instantiate(newSkin, graphicsHolder);
		currentSkin.transform.localPosition = Vector3.zero;
		currentSkin.transform.localRotation = Quaternion.identity;
		currentSkin.transform.localScale = Vector3.one;
		currentSkin.gameObject.name = newSkin.name;
		// The skin's crash colliders stay off until EnableCrashedPhysics.
		currentSkin.colliderHolder.SetActive(false);

		currentSkin.animator.SetBool("Preview", false);

		// The ground rays start from the skin's own front and back anchors.
		front.localPosition = currentSkin.front.localPosition;
		back.localPosition = currentSkin.back.localPosition;

		backWaveParticles.transform.localScale = currentSkin.back.localScale;

		if (currentSkin.localParticles.Length > 0)
		{
            foreach (ParticleSystem particles in currentSkin.localParticles)
			{
				var main = particles.main;
				// The skin's local particles simulate in the racer's space, so they move along
				// with it.
				main.customSimulationSpace = transform;
			}
		}

		// Passing true also recolors effects that are currently inactive.
		GameEffect[] gameEffects = transform.GetComponentsInChildren<GameEffect>(true);
		foreach (var item in gameEffects)
		{
			item.SetParticleColor(The.world.particleGradient);
		}

		var backwaveMain = backWaveParticles.main;
		backwaveMain.startColor = The.world.particleGradient;
	}

	public virtual void RotationBehaviour()
	{
		// On a ramp, spin is removed and pitch eases toward the ramp's x angle, with yaw and roll
		// set to zero.
		if (currentJumpRamp)
		{
			body.angularVelocity = Vector3.zero;
			Quaternion lockedRotation = Quaternion.Euler(currentJumpRamp.direction.rotation.eulerAngles.x, 0, 0);
			body.rotation = Quaternion.Lerp(body.rotation, lockedRotation, 10 * Time.fixedDeltaTime);
		}
		else if (!canFlip && !crashed)
		{
			// A racer that cannot flip is leveled toward identity whenever either end is off the
			// ground.
			if (!frontGrounded || !backGrounded)
			{
				if (!currentJumpRamp)
				{
					body.angularVelocity = Vector3.zero;
					body.rotation = Quaternion.Lerp(body.rotation, Quaternion.identity, 10 * Time.fixedDeltaTime);
				}
			}
		}
	}

	public virtual void Landing()
	{
		inAir = false;
		if (rampJump)
		{
			rampJump = false;
		}
	}

	private void OnDestroy()
	{
		// LeanTween tweens on this object are cancelled. Removal is skipped when the game logic
		// object no longer exists, as it can during teardown.
		if (Application.isPlaying)
		{
			LeanTween.cancel(gameObject);
			if (The.gameLogic)
			{
				The.gameLogic.pawns.Remove(this);
			}
		}
	}

	public virtual void SetPosition(int newPos)	
	{
		int prevPos = racePosition;
		racePosition = newPos;
		// A lower number is a better place. Overtakes by the player always add to the total but
		// count for the level only outside a boss race.
		if (racePosition < prevPos && this == The.player)
		{
			if (Var.currentBoss == null)
			{
				Var.overtakes++;
			}
			Var.overtakesTotal++;
		}

		if (The.gameLogic.gameState == GameState.Gameplay)
		{
			// During gameplay the reward object follows first place, and it only appears after the
			// tutorial.
			if (racePosition != 1 && prevPos == 1)
			{
				ToggleRewardObject(false);
			}

			if (racePosition == 1 && prevPos != 1 && Var.tutorialCompleted)
			{
				ToggleRewardObject(true);
			}
		}
	}

	public virtual void CrossFinishline()
	{
		if (finishedTrack)
		{
			return;
		}

		finishedTrack = true;
	}

	public virtual void GenerateRewardObject(RewardObject sourcePrefab)
	{
		if (rewardObject)
		{
			Destroy(rewardObject.gameObject);
		}

		// The reward hangs from infoPoint and starts hidden until ToggleRewardObject(true).
		rewardObject = Instantiate(sourcePrefab, infoPoint);
		rewardObject.transform.localPosition = Vector3.zero;
		rewardObject.transform.localScale = Vector3.one;
		rewardObject.transform.localRotation = Quaternion.identity;
		rewardObject.gameObject.SetActive(false);
	}

	Coroutine rewardDisableSequence;

	public virtual void ToggleRewardObject(bool toggle)
	{
		if (rewardDisableSequence != null)
		{
			// A pending hide is cancelled, so a quick re-enable is not undone 0.25 s later.
			StopCoroutine(rewardDisableSequence);
		}

		if (toggle)
		{
			rewardObject.gameObject.SetActive(true);
			rewardObject.animator.SetTrigger("Enable");
		}
		else
		{
			rewardObject.animator.SetTrigger("Disable");
			rewardDisableSequence = StartCoroutine(RewardDisableSequence());
		}

	}

	IEnumerator RewardDisableSequence()
	{
		// The delay gives the Disable animation time to play before the object is hidden.
		yield return new WaitForSeconds(0.25f);
		rewardObject.gameObject.SetActive(false);
	}

	public virtual void ResetPlayer(float dist = 0)
	{
	
	}

	internal void ResetFlipCount()
	{
		// A zero count never overwrites the saved value.
		if (flipCount != 0)
		{
			preCrashFlipCount = flipCount;
		}
		flipCount = 0;
	}

	internal void PlayOtherImpactSound(float minPower, float maxPower, float magnitude)
	{
		// The scale is 1 at magnitude 5 or below and 0 at maxPower or above. For example, with
		// maxPower 30 and magnitude 17.5 it is 0.5, which picks index 2 of five clips.
		float newMagnitude = Mathf.InverseLerp(maxPower, 5, magnitude);

		GameSound soundRef = Audio.PlayClipAt(The.resources.sounds.impactOtherPawn.clipList[Mathf.RoundToInt(Mathf.Lerp(0, The.resources.sounds.impactOtherPawn.clipList.Length - 1, newMagnitude))], transform.position, 1, 1, true, false);
		if (soundRef)
		{
			soundRef.source.minDistance = 5;
		}
		if (this == The.player)
		{
			// FloorToInt gives 0 below 0.5, 1 from 0.5 up to just under 1, and 2 only at 1.
			Vibration.Impact((IosTapticFeedback.ImpactFeedback)Mathf.FloorToInt(Mathf.Lerp(0, 2, newMagnitude)));
		}
	}

	protected virtual void OnCollisionEnter(Collision collision)
	{
		Vector3 vel = collision.relativeVelocity;
		float magnitude = vel.magnitude;

		// Obstacles react only to impacts faster than 3, and only while the racer may move.
		if (canMove && collision.collider.CompareTag("Obstacle") && magnitude > 3)
		{
			ObstacleCollision(collision, collision.transform.GetComponent<Obstacle>());
		}

		TrackPiece trackPieceRef = GetTrackPiece(collision.collider.gameObject);
		Pawn pawnRef = collision.collider.GetComponent<Pawn>();

		// The player crashes on touching a top surface that is not water.
		if (this == The.player && collision.collider.CompareTag("trackTop") && !crashed)
		{
			if (!trackPieceRef || !trackPieceRef.isWater)
			{
				Crash(CrashType.Generic);
			}
		}

		if (magnitude > 5)
		{
			if (pawnRef || collision.collider.CompareTag("trackSide"))
			{
				float playPower = 30;
				if (collision.collider.CompareTag("trackSide"))
				{
					if (this == The.player)
					{
						// A hard hit on a side cancels the player's distance bonus, cuts velocity
						// to a quarter and pushes the racer back toward x = 0.
						boostCancelDistance = transform.position.z;
					}

					playPower = 60; 
					body.velocity *= 0.25f;

					if (transform.position.x < 0)
					{ 
						body.AddForce(new Vector3(30, 0, 0));
					}
					else
					{
						body.AddForce(new Vector3(-30, 0, 0));
					}
				}
				PlayOtherImpactSound(5, playPower, magnitude);
			}
		}

		if (!crashed)
		{
			// This is overwritten on every contact, and it becomes null for colliders that are not
			// ramps.
			currentJumpRamp = collision.collider.GetComponent<JumpRamp>();
			if (inAir)
			{
				if (trackPieceRef || currentJumpRamp)
				{
					inAir = false;
					Landing();
				}

				if (pawnRef && this == The.player)
				{
					if (Var.currentBoss == null)
					{
						Var.timesBumpedOppenent++;
					}
					Var.timesBumpedOppenentTotal++;
				}
			}
	
			if (!inAir)
			{
				// A ramp launches the racer only before one unit past the ramp's origin. The
				// return skips ResetFlipCount and the landing effects.
				if (currentJumpRamp && transform.position.z < currentJumpRamp.transform.position.z + 1)
				{
					canFlip = true;
					Vector3 jumpForward = currentJumpRamp.direction.rotation * Vector3.forward;
					body.velocity += jumpForward * 10 * Time.fixedDeltaTime;
					body.position += jumpForward * 5 * Time.fixedDeltaTime;
					currentJumpRamp.Use(this);
					return;
				}

				// The first contact after the air plays a splash, and the impact kicks the bob
				// spring. Forward motion is reduced to 20 percent so the bob stays mostly vertical
				// and sideways.
				if (!grounded)
				{
					grounded = true;

					if (magnitude > 0.5f)
					{
						GameSound soundRef = Audio.PlayClipAt(The.resources.sounds.touchWater.clipList[Random.Range(0, The.resources.sounds.touchWater.clipList.Length)], transform.position, 0.5f, 1, true, false);
						if (soundRef && soundRef.source)
						{
							soundRef.source.maxDistance = 10;
						}
					}
					bobSpeed -= vel * 0.4f;
					bobSpeed.z *= 0.2f;
				}

				if (The.player == this)
				{
					if (magnitude > 0.5f)
					{
						foreach (ContactPoint contact in collision.contacts)
						{
							Instantiate(The.resources.effects.waterSplashSmall, contact.point, Quaternion.LookRotation(contact.normal)).SetParticleColor(The.world.particleGradient);
						}
					}
				}
			}

			ResetFlipCount();
		}
		else
		{
			if (trackPieceRef && trackPieceRef.isWater)
			{
				if (crashType != CrashType.Sinking)
				{
					Crash(CrashType.Sinking, true);
				}
			}
			else
			{
				if (magnitude > 2)
				{
					// The scale is 1 at magnitude 2 and 0 at 30. For example, a magnitude of 16
					// gives 0.5.
					float newMagnitude = Mathf.InverseLerp(30, 2, magnitude);

					GameSound soundRef = Audio.PlayClipAt(The.resources.sounds.impactPawn.clipList[Mathf.RoundToInt(Mathf.Lerp(0, The.resources.sounds.impactPawn.clipList.Length - 1, newMagnitude))], transform.position, 1, 1, true, false);
					if (soundRef != null)
					{
						soundRef.source.minDistance = 5;
					}

					if (this == The.player)
					{
						Vibration.Impact((IosTapticFeedback.ImpactFeedback)Mathf.FloorToInt(Mathf.Lerp(0, 2, newMagnitude)));
						if (magnitude > 4)
						{
							foreach (ContactPoint contact in collision.contacts)
							{
								GameEffect prefab = The.resources.effects.impactSmokeSmall;
								// Hits faster than 10 use the mid-sized smoke.
								if (magnitude > 10)
								{
									prefab = The.resources.effects.impactSmokeMid;
								}
								Instantiate(prefab, contact.point, Quaternion.LookRotation(contact.normal));
							}
						}
					}
				}
			}
		}
	}

	public virtual void ObstacleCollision(Collision collision, Obstacle obstacle)
	{

		if (!obstacle)
		{
			return;
		}

		Vector3 vel = collision.relativeVelocity;
		float magnitude = vel.magnitude;
		if (magnitude > 2)
		{
			PlayOtherImpactSound(5, 60, magnitude);
		}
		if (obstacle.pushPawnsOnCollision)
		{
			Vector3 normal = Vector3.zero;

			foreach (var contact in collision.contacts)
			{
				// Only the first contact's normal is used, flattened to the horizontal plane.
				normal = new Vector3(contact.normal.x, 0, contact.normal.z).normalized;
				break;
			}

			float power = 25;
			// This overwrites the 25 above with the impact speed clamped to 12 to 25. For example,
			// magnitude 8 gives 12, a push of 27 along the normal.
			power = Mathf.Clamp(magnitude, 12, 25);

			// Velocity is zeroed first, so the push alone sets the rebound.
			body.velocity = Vector3.zero;
			body.AddForce(normal * 2.25f * power);
		}
	}

}
