/*
 * Drives the player character. A state field chooses the animation, the physics and which actions
 * may start, while outside callers send joystick input through Move and trigger Attack,
 * TakeDamage, Die and CallFamilyMembers. Each frame, Update turns the body, clamps it inside the
 * x/z limits, counts time in the air, provokes nearby enemies, faces a locked-on enemy and tilts
 * it to the slope. FixedUpdate then sets the rigidbody velocity or jump force from the same state.
 * State changes pass through SetStateAndAnim, and delayed coroutines later return the player to
 * idle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KTPlayer : MonoBehaviour {

	/// <summary>
	/// Bounds for world x and z that CheckLimits clamps the position to every frame.
	/// </summary>
	public float xUpLimit;
	public float xDownLimit;
	public float zUpLimit;
	public float zDownLimit;
	/// <summary>
	/// Radius of the sphere around the collider centre, used both to provoke enemies and to pick
	/// the enemy the family attacks.
	/// </summary>
	public float sphereRadius;
	/// <summary>
	/// Playback speed applied in Start to the animation at index 2, the one Run plays.
	/// </summary>
	public float runAnimSpeed = 1.0f;
	public GameObject model;
	public LayerMask terrainLayer;
	public LayerMask enemyLayer;
	public AudioClip startingClip;
	public AudioClip attackingClip;
	public AudioClip runningClip;
	public AudioClip deathClip;
	/// <summary>
	/// Members sent toward an enemy by CallFamilyMembers and forced back to idle one second after
	/// Die.
	/// </summary>
	public FamilyMember[] familyMembers;

	private Transform myTransform;
	private Rigidbody myRigidBody;
	/// <summary>
	/// Current state; it gates movement in DoPhysics, facing in Look and which transitions
	/// SetStateAndAnim accepts.
	/// </summary>
	private Constants.PlayerState state;
	/// <summary>
	/// Animation names in the order the model's Animation component enumerates them; the indices
	/// used with states are 0 idle, 1 walking, 2 running, 3 and 4 attacking, 5 taking damage and 6
	/// dead.
	/// </summary>
	private List<string> animations;
	/// <summary>
	/// Scaled joystick input: x is the turn rate used in Update, y the forward speed used in
	/// DoPhysics.
	/// </summary>
	private Vector2 movingVec;
	private bool isGrounded;
	private bool isCameraRotationComplete;
	/// <summary>
	/// Seconds since leaving Terrain or Water contact, reset to zero on landing.
	/// </summary>
	private float inAirTime;
	/// <summary>
	/// Damage dealt per Attack, read once from Controller in Start.
	/// </summary>
	private int damageValue;
	/// <summary>
	/// The enemy the player turns to face while idle, attacking or taking damage; only one is held
	/// at a time.
	/// </summary>
	private Enemy rotationTargetEnemy;
	private AudioSource attackSource;
	private AudioSource runningSource;

	#region Initial Methods

	// Use this for initialization
	void Start () {
		myTransform = transform;
		myRigidBody = rigidbody;

		state = Constants.PlayerState.kPlayerIdle;
		animations = new List<string>();
		// Must run before the next line, which indexes the filled list.
		GetAllAnimations();

		model.animation[animations[2]].speed = runAnimSpeed;

		movingVec = Vector2.zero;
		isGrounded = true;
		inAirTime = 0.0f;
		isCameraRotationComplete = false;
		damageValue = Controller.GetStrength();

		SetupAudioSources();

		rotationTargetEnemy = null;

		// Starts with high drag so the idle body does not slide.
		IncreaseDrag();
	}

	void OnDestroy()
	{

	}

	#endregion

	// Update is called once per frame
	void Update () {
		if((state == Constants.PlayerState.kPlayerRunning) || (state == Constants.PlayerState.kPlayerWalking))
		{
			// Turns movingVec.x times two degrees per second; for example, speed 10 and full stick
			// give x 0.15, so 0.3 degrees per second.
			myTransform.Rotate(0, movingVec.x * Time.deltaTime * 2.0f, 0);
		}

		CheckLimits();
		UpdateAirTime();
		CheckForEnemies();
		Look();
		RotateOnSlope();
	}

	void FixedUpdate()
	{
		DoPhysics();
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject.CompareTag("CrocArea"))
		{
			// Entering a trigger tagged CrocArea asks the shared enemy generator to PlaceCroc.
			GameController.SharedController().enemyGenerator.PlaceCroc();
		}
	}

	void OnCollisionEnter(Collision other)
	{
		if(other.gameObject.CompareTag("Terrain") || other.gameObject.CompareTag("Water"))
		{
			// Touching Terrain or Water counts as landing: air time resets and a downward jump
			// ends in idle.
			isGrounded = true;
			inAirTime = 0.0f;

			if(state == Constants.PlayerState.kPlayerJumpingDown)
			{
				state = Constants.PlayerState.kPlayerIdle;
			}
		}
	}

	void OnCollisionExit(Collision other)
	{
		if(other.gameObject.CompareTag("Terrain") || other.gameObject.CompareTag("Water"))
		{
			// Leaving the ground lets UpdateAirTime start counting.
			isGrounded = false;
		}
	}

	#region Audio Related Methods

	void SetupAudioSources()
	{
		// Both sources are created once and reused: attack at half volume, and running looped at
		// 0.75.
		attackSource = GetAudioSource(attackingClip, 0.5f);
		runningSource = GetAudioSource(runningClip, 0.75f, true);
	}

	public IEnumerator PlayStartingSound()
	{
		// After half a second, plays the starting clip on a one-off source that is destroyed once
		// the clip's length has passed.
		yield return new WaitForSeconds (0.5f);
		
		AudioSource source = GetAudioSource(startingClip, 0.5f);
		source.Play();
		Destroy(source,source.clip.length);
	}

	AudioSource GetAudioSource(AudioClip clip, float volume, bool loop = false)
	{
		// Adds a new AudioSource component on every call, which is why one-shot callers destroy
		// theirs afterwards.
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.clip = clip;
		source.playOnAwake = false;
		source.loop = loop;
		source.rolloffMode = AudioRolloffMode.Linear;
		source.volume = volume;
		return source;
	}

	#endregion

	#region Action Related Methods

	#region Setters

	void Walk()
	{
		PlayRunningSound();
		DecreaseDrag();
		SetStateAndAnim(Constants.PlayerState.kPlayerWalking, 1);
	}

	void Run()
	{
		PlayRunningSound();
		DecreaseDrag();
		SetStateAndAnim(Constants.PlayerState.kPlayerRunning, 2);
	}

	/// <summary>
	/// Sets newState and crossfades animations[animNumber], returning the clip length, or -1 when
	/// the change is refused. An unforced change is refused if the state is unchanged or the player
	/// is jumping, attacking or dead; isForcing overrides all of these except dead. For example,
	/// Walk during an attack returns -1 and leaves the attack running.
	/// </summary>
	float SetStateAndAnim(Constants.PlayerState newState, int animNumber, bool isForcing = false)
	{
		if(((state != newState) && (state != Constants.PlayerState.kPlayerJumpingUp) && (state != Constants.PlayerState.kPlayerJumpingDown) && (state != Constants.PlayerState.kPlayerAttacking) && (state != Constants.PlayerState.kPlayerDead)) ||
		   (isForcing == true && (state != Constants.PlayerState.kPlayerDead)))
		{
			state = newState;
			return PlayAnimation(animNumber);
		}

		return -1.0f;
	}

	#endregion

	void DoPhysics()
	{
		if((state == Constants.PlayerState.kPlayerWalking) || (state == Constants.PlayerState.kPlayerRunning))
		{
			// Moves along the body's own forward axis at movingVec.y units per second.
			Vector3 fwd = transform.TransformDirection(Vector3.forward);
			Vector3 velocityToSet = fwd * movingVec.y;
			// After half a second in the air, the vertical velocity is kept but made non-positive,
			// so the body falls instead of floating; for example, y 2 becomes -2.
			if(inAirTime > 0.5f)
			{
				float gravityY = myRigidBody.velocity.y;
				if(gravityY > 0)
				{
					gravityY *= -1;
				}
				velocityToSet = new Vector3(velocityToSet.x, gravityY, velocityToSet.z);
			}

			myRigidBody.velocity = velocityToSet;
		}
		else if(state == Constants.PlayerState.kPlayerJumpingUp)
		{
			// Inside FixedUpdate, Time.deltaTime is the fixed step, so a 0.02 s step adds 600
			// upward per step; jumping down pushes 1000 down the same way.
			myRigidBody.AddForce(Vector3.up * Time.deltaTime * 30000);
		}

		if(state == Constants.PlayerState.kPlayerJumpingDown)
		{
			myRigidBody.AddForce(Vector3.down * Time.deltaTime * 50000);
		}
	}

	#region Animation Related Methods

	void GetAllAnimations()
	{
		foreach (AnimationState iterator in model.animation)
		{
			animations.Add(iterator.name);
		}
	}

	/// <summary>
	/// Waits delay seconds, then idles unless the player has died meanwhile; Attack passes
	/// isForcing true because the attacking state blocks an unforced idle.
	/// </summary>
	IEnumerator GoToIdle(float delay, bool isForcing = false)
	{
		yield return new WaitForSeconds(delay);

		if(state != Constants.PlayerState.kPlayerDead)
		{
			BecomeIdle(isForcing);
		}
	}

	/// <summary>
	/// Always-forced version of GoToIdle; TakeDamage starts and stops it by name, so a new hit
	/// restarts the timer.
	/// </summary>
	IEnumerator GoToIdleForced(float delay)
	{
		yield return new WaitForSeconds(delay);

		if(state != Constants.PlayerState.kPlayerDead)
		{
			BecomeIdle(true);
		}
	}

	float PlayAnimation(int index)
	{
		// CrossFade blends from the current clip; the returned clip length lets callers time the
		// return to idle.
		model.animation.CrossFade(animations[index]);
		return model.animation.GetClip(animations[index]).length;
	}

	#endregion
	
	#region In Game Effects

	/// <summary>
	/// Clamps x and z separately and leaves y free, so the player slides along the edge of the
	/// allowed rectangle.
	/// </summary>
	void CheckLimits()
	{
		if(myTransform.position.x > xUpLimit)
		{
			myTransform.position = new Vector3(xUpLimit, myTransform.position.y, myTransform.position.z);
		}
		else if(myTransform.position.x < xDownLimit)
		{
			myTransform.position = new Vector3(xDownLimit, myTransform.position.y, myTransform.position.z);
		}

		if(myTransform.position.z > zUpLimit)
		{
			myTransform.position = new Vector3(myTransform.position.x, myTransform.position.y, zUpLimit);
		}
		else if(myTransform.position.z < zDownLimit)
		{
			myTransform.position = new Vector3(myTransform.position.x, myTransform.position.y, zDownLimit);
		}
	}

	void UpdateAirTime()
	{
		if(isGrounded == false)
		{
			inAirTime += Time.deltaTime;
		}
	}

	/// <summary>
	/// Every frame while alive, any Enemy within sphereRadius that is not a mate is marked not
	/// safe, and is provoked if CanProvoke allows it.
	/// </summary>
	void CheckForEnemies()
	{
		if(state != Constants.PlayerState.kPlayerDead)
		{
			Collider[] collidersAroundPlayer = Physics.OverlapSphere(collider.bounds.center, sphereRadius, enemyLayer.value);
			for(int i = 0; i < collidersAroundPlayer.Length; i++)
			{
				if(collidersAroundPlayer[i].gameObject.GetComponent<Enemy>())
				{
					Enemy enemy = collidersAroundPlayer[i].gameObject.GetComponent<Enemy>();
					if(enemy.extra != Constants.ExtraType.kExtraMate)
					{
						if(enemy.CanProvoke () == true)
						{
							enemy.Provoked(false);
						}

						enemy.IsSafe = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Drag 10 stops the body quickly when no velocity is set; the moving states drop it to 0
	/// because DoPhysics sets velocity directly.
	/// </summary>
	void IncreaseDrag()
	{
		myRigidBody.drag = 10.0f;
	}

	void DecreaseDrag()
	{
		myRigidBody.drag = 0.0f;
	}

	void RotateOnSlope()
	{
		RaycastHit hit;
		// The ray reaches twice the collider's half-height down from its centre.
		Ray ray = new Ray(collider.bounds.center, -Vector3.up);

		if (Physics.Raycast(ray, out hit, collider.bounds.extents.y*2))
		{
			if(hit.transform.tag.Equals("Terrain"))
			{
				// On Terrain, turns the up axis toward the ground normal and eases toward it by a
				// fraction Time.deltaTime each frame; any other hit resets pitch and roll, keeping
				// only yaw.
				Quaternion newRot = Quaternion.FromToRotation(transform.up, hit.normal) * myTransform.rotation;
				newRot.eulerAngles = new Vector3(newRot.eulerAngles.x, newRot.eulerAngles.y, myTransform.rotation.z);
				myTransform.rotation = Quaternion.Lerp(myTransform.rotation, newRot, Time.deltaTime * 1);
			}
			else
			{
				myTransform.localEulerAngles = new Vector3(0, myTransform.localEulerAngles.y, 0); 
			}
		}
	}

	void Look()
	{
		// Facing happens only in the idle, damage and attack states; while walking or running,
		// Update's joystick turn controls rotation.
		if((state == Constants.PlayerState.kPlayerIdle) || (state == Constants.PlayerState.kPlayerTakingDamage) || (state == Constants.PlayerState.kPlayerAttacking))
		{
			if(rotationTargetEnemy != null)
			{
				Quaternion lookDirectionRotation = Quaternion.LookRotation(rotationTargetEnemy.transform.position - myTransform.position);
				// Keeps the current pitch and roll, taking only the yaw toward the enemy, and
				// moves a fraction of five times deltaTime toward it each frame.
				lookDirectionRotation.eulerAngles = new Vector3(myTransform.eulerAngles.x, lookDirectionRotation.eulerAngles.y, myTransform.eulerAngles.z);
				myTransform.rotation = Quaternion.Slerp(myTransform.rotation, lookDirectionRotation, Time.deltaTime * 5.0f);
			}
		}
	}

	void PlayRunningSound()
	{
		// The isPlaying check stops repeated Walk or Run calls from restarting the loop.
		if(!runningSource.isPlaying)
		{
			runningSource.Play();
		}
	}

	void StopRunningSound()
	{
		if(runningSource.isPlaying)
		{
			runningSource.Stop();
		}
	}

	/// <summary>
	/// Invoked by name one second after Die; forces every family member back to idle.
	/// </summary>
	void SendBackFamilyMembers()
	{
		for(int i = 0; i < familyMembers.Length; i++)
		{
			familyMembers[i].BecomeIdle(true);
		}
	}

	#endregion

	#region Public Helper Methods

	/// <summary>
	/// Returns true only when no target was held and enemy becomes it; otherwise the current target
	/// is kept and false is returned, whether or not it is the same enemy.
	/// </summary>
	public bool MakeLookAt(Enemy enemy)
	{
		if(rotationTargetEnemy == null)
		{
			rotationTargetEnemy = enemy;
			return true;
		}
		else
		{
			if(rotationTargetEnemy == enemy)
			{
				return false;
			}
			else
			{
				return false;
			}
		}
	}

	/// <summary>
	/// Clears the target only if it is this enemy, so another enemy's call cannot drop the current
	/// target.
	/// </summary>
	public void StopLookAt(Enemy enemy)
	{
		if(rotationTargetEnemy != null)
		{
			if(rotationTargetEnemy == enemy)
			{
				rotationTargetEnemy = null;
			}
		}
	}

	#endregion

	#endregion

	#region Property Methods

	public Constants.PlayerState State
	{
		get
		{
			return state;
		}
	}

	#endregion

	#region Public Interface Methods

	/// <summary>
	/// Ignored until CameraRotationComplete has been called. Input is scaled by Controller speed;
	/// for example, speed 10 and input (1, 1) give movingVec (0.15, 0.3). Any requested state other
	/// than walking, running or dead idles the player.
	/// </summary>
	public void Move(Vector2 movingVal, Constants.PlayerState currentState)
	{
		if(isCameraRotationComplete)
		{
			movingVec = movingVal;
			movingVec.x *= (Controller.GetSpeed() * 0.015f);
			movingVec.y *= (Controller.GetSpeed() * 0.03f);
			
			if(currentState == Constants.PlayerState.kPlayerWalking)
			{
				Walk();
			}
			else if(currentState == Constants.PlayerState.kPlayerRunning)
			{
				Run();
			}
			else
			{
				if(currentState != Constants.PlayerState.kPlayerDead)
				{
					BecomeIdle();
				}
			}
		}
	}

	public void BecomeIdle(bool isForcing = false)
	{
		// An unforced idle is refused while attacking, jumping or dead, but the sound and drag are
		// reset anyway.
		SetStateAndAnim(Constants.PlayerState.kPlayerIdle, 0, isForcing);
		StopRunningSound();
		IncreaseDrag();
	}

	public void Attack()
	{
		// Reads the attack type before SetPlayerAttackType runs; type 1 plays animation 3, and any
		// other type plays 4.
		int type = Controller.GetPlayerAttackType();
		Controller.SetPlayerAttackType();

		int animNumber = 4;
		if(type == 1)
		{
			animNumber = 3;
		}

		float waitTime = SetStateAndAnim(Constants.PlayerState.kPlayerAttacking, animNumber);
		// A negative wait means SetStateAndAnim refused the attack, so nothing below runs and no
		// damage is dealt.
		if(waitTime >= 0)
		{
			StopRunningSound();
			IncreaseDrag();
			// Halves the current velocity; with drag now at 10, the body slows to a stop during
			// the swing.
			myRigidBody.velocity /= 2.0f;
			StartCoroutine(GoToIdle(waitTime, true));

			bool playSound = false;

			// Damage uses a fixed radius of 10, not sphereRadius, and hits every living Enemy in
			// it; the sound plays once if at least one was hit.
			Collider[] collidersAroundPlayer = Physics.OverlapSphere(collider.bounds.center, 10, enemyLayer.value);
			for(int i = 0; i < collidersAroundPlayer.Length; i++)
			{
				if(collidersAroundPlayer[i].gameObject.GetComponent<Enemy>())
				{
					Enemy enemy = collidersAroundPlayer[i].gameObject.GetComponent<Enemy>();
					if(enemy.State != Constants.EnemyState.kEnemyDead)
					{
						enemy.ApplyDamage(damageValue);

						playSound = true;
					}
				}
			}

			if(playSound == true)
			{
				attackSource.Play();
			}
		}
	}

	public void Die()
	{
		// Forced, so death overrides any state; after it, SetStateAndAnim refuses every change,
		// forced or not.
		SetStateAndAnim(Constants.PlayerState.kPlayerDead, 6, true);
		rigidbody.velocity = Vector3.zero;
		StopRunningSound();
		IncreaseDrag();

		AudioSource source = GetAudioSource(deathClip, 1.0f);
		source.Play();
		Destroy(source, source.clip.length);

		// CancelInvoke first, so repeated Die calls leave only one pending send-back.
		CancelInvoke ("SendBackFamilyMembers");
		Invoke ("SendBackFamilyMembers", 1.0f);
	}

	public float GetXJoystickValue()
	{
		return movingVec.x;
	}

	#region Taking damage public methods

	public bool CanTakeDamage()
	{
		if(state == Constants.PlayerState.kPlayerDead)
		{
			return false;
		}

		return true;
	}

	public void TakeDamage()
	{
		// Only an idle player reacts; moving, attacking or dead players ignore the hit.
		if(state == Constants.PlayerState.kPlayerIdle)
		{
			float waitTime = SetStateAndAnim(Constants.PlayerState.kPlayerTakingDamage, 5, true);
			StopRunningSound();
			IncreaseDrag();
			StopCoroutine("GoToIdleForced");
			// Returns to idle 0.05 s after the damage clip ends; stopping by name first cancels an
			// earlier pending return started the same way.
			StartCoroutine("GoToIdleForced", (waitTime + 0.05f));
		}
	}

	#endregion

	public void CameraRotationComplete()
	{
		// Unlocks Move and starts enemy generation through the game controller.
		isCameraRotationComplete = true;
		GameController.SharedController().CallEnemyGenerator();
	}

	/// <summary>
	/// Finds the nearest living, visible Enemy within sphereRadius and sends each family member
	/// toward it. Returns kHelpNoEnemy when the player is dead or no such enemy exists. Returns
	/// kHelpNoFamily when no member is helping and Help returned false for four members, and
	/// kHelpOn otherwise.
	/// </summary>
	public Constants.HelpState CallFamilyMembers()
	{
		if(state == Constants.PlayerState.kPlayerDead)
		{
			return Constants.HelpState.kHelpNoEnemy;
		}

		Constants.HelpState toReturn = Constants.HelpState.kHelpNoEnemy;
		Enemy enemyToAttack = null;
		float minDistance = -1;

		Collider[] collidersAroundPlayer = Physics.OverlapSphere(collider.bounds.center, sphereRadius, enemyLayer.value);
		for(int i = 0; i < collidersAroundPlayer.Length; i++)
		{
			if(collidersAroundPlayer[i].gameObject.GetComponent<Enemy>())
			{
				Enemy enemy = collidersAroundPlayer[i].gameObject.GetComponent<Enemy>();
				float dist = Vector3.Distance(myTransform.position, enemy.transform.position);
				if((enemy.State != Constants.EnemyState.kEnemyDead) && (enemy.IsVisible == true))
				{
					// A minDistance of -1 marks that no candidate has been chosen yet.
					if((minDistance == -1) || (dist < minDistance))
					{
						minDistance = dist;
						enemyToAttack = enemy;
					}
				}
			}
		}

		if(enemyToAttack != null)
		{
			toReturn = Constants.HelpState.kHelpOn;

			float[] posChangeValues = new float[familyMembers.Length];
			Vector3[] setDirection = new Vector3[familyMembers.Length];

			// Member i receives setDirection[i]: left, forward, right and back, in that order.
			setDirection[0] = Vector3.left;
			setDirection[1] = Vector3.forward;
			setDirection[2] = Vector3.right;
			setDirection[3] = Vector3.back;

			float posChangeValue = -3;
			for(int i = 0; i < posChangeValues.Length; i++)
			{
				posChangeValues[i] = posChangeValue;
				posChangeValue += 1.5f;
				if(i == (posChangeValues.Length / 2) - 1)
				{
					posChangeValue += 1.5f;
				}
			}

			int familyMembersIdle = 0;
			bool helpingState = false;
			for(int i = 0; i < familyMembers.Length; i++)
			{
				bool familyisIdle = familyMembers[i].Help(1.0f, setDirection[i], enemyToAttack.transform);
				if(!familyisIdle)
				{
					familyMembersIdle += 1;
				}

				if(familyMembers[i].IsHelping == true)
				{
					helpingState = true;
				}
			}

			if(helpingState)
			{
				toReturn = Constants.HelpState.kHelpOn;
			}
			else if(familyMembersIdle == 4)
			{
				toReturn = Constants.HelpState.kHelpNoFamily;
			}
			else
			{
				toReturn = Constants.HelpState.kHelpOn;
			}
		}

		return toReturn;
	}

	public float Speed
	{
		get
		{
			// Forward input scaled again by Controller speed; for example, speed 10 and full stick
			// give 0.3 × 10 = 3.
			return movingVec.y * Controller.GetSpeed();
		}
	}

	#endregion
}
