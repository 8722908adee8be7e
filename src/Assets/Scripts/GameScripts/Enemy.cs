/*
 * Runs one enemy through a state machine held in the state field: Free, Idle, Running,
 * ChangingDirection, Attacking and Dead. Reset puts the enemy in Free, restores health and caches
 * components, and deactivates it unless it is a trigger enemy. Init must follow Reset: it places
 * the enemy, sets it Idle and starts a periodic CheckForRemoval. Provoked switches to Running.
 * Update then handles attacks, obstacle turning and slope tilt, while FixedUpdate drives the
 * rigidbody. Attacks schedule DecreasePlayerHealth with InvokeRepeating. ApplyDamage leads to Die
 * and UpdateStats, and Remove finally deactivates a dead enemy.
 */
using System;
using UnityEngine;
using System.Collections;
using EnergyBarToolkit;

// Enemy class contains enemy logic
//---------------------------------
public class Enemy: MonoBehaviour
{
	// Editor variables
	//-----------------
	public Transform			lineCastEnd;
	/// <summary>
	/// Passed to GameController to get the kill-stat index, the tag set in Init and the data
	/// reported on death.
	/// </summary>
	public Constants.EnemyType	type;
	public Constants.ExtraType	extra;
	/// <summary>
	/// Must be assigned, because Init and Die use it directly.
	/// </summary>
	public EnergyBar			energyBar						= null;
	public GameObject 			bloodEffect						= null;
	public GameObject 			dieEffect						= null;
	public LayerMask 			linecastTargetLayer;
	/// <summary>
	/// Attackers chase the player and hit them. They also use a tighter removal check: 30 units
	/// every 2 s instead of 100 units every 5 s.
	/// </summary>
	public bool					canAttack						= false;
	public bool					isSmall							= false;
	/// <summary>
	/// Trigger enemies set themselves up in Start and stay active after Reset. They are not made
	/// safe by distance and are not reported to ReduceEnemies. They are provoked again instead of
	/// going idle.
	/// </summary>
	public bool					isColliderTriggerEnemy			= false;
	/// <summary>
	/// Fliers swap collider height between running and idle, keep Y free on death and are pushed
	/// down until grounded.
	/// </summary>
	public bool					canFly							= false;
	/// <summary>
	/// Halved per hit with integer division, so 25 deals 12.
	/// </summary>
	public int 					damageValue;
	public int					maxHealth						= 80;
	public int					rewardValue						= 60;
	public int					speed;
	public int					smallColliderMultiplier			= 1;
	public float 				runAnimSpeed;
	public float				attackAnimSpeed					= 1.0f;
	public float				normalColliderHeight			= 0f;
	public float				flyingColliderHeight			= 0f;
	/// <summary>
	/// Attack starts at or within this distance and ends only at twice it. With 10, the enemy
	/// attacks at 10 or less, keeps attacking between 10 and 20, and stops at 20 or more.
	/// </summary>
	public float				distanceCheckValue				= 10f;
	/// <summary>
	/// Element 0 is required. If a second element exists, the idle loop alternates between the two.
	/// </summary>
	public string[]				idleAnimName;
	public string				deathAnimName					= null;
	public string				runningAnimName					= null;
	public string				attackAnimName					= null;
	public AudioSource			deathSource						= null;
	public AudioSource			attackSource					= null;
	// Private variables
	//------------------
	Constants.EnemyState		state;
	int							typeNumber						= 0;
	int 						health							= 0;
	/// <summary>
	/// Grows each frame while not grounded and resets on terrain contact. Above 0.5 s, DoPhysics
	/// overrides the velocity.
	/// </summary>
	float 						inAirTime						= 0.0f;
	bool 						isGrounded						= false;
	/// <summary>
	/// Set true by Init and BecomeSafe, and otherwise changed only through the IsSafe setter. While
	/// it is true, CheckForRemoval skips the distance test.
	/// </summary>
	bool						isSafe							= false;
	bool						shouldStopLooking				= false;
	/// <summary>
	/// Set by Stop and cleared by Reset. While set, DoPhysics brakes instead of moving.
	/// </summary>
	bool						shouldStop						= false;
	Rigidbody 					myRigidbody						= null;
	Transform 					myTransform						= null;
	Transform 					playerTransform					= null;
	Vector3 					targetDir;
	Renderer 					enemyRenderer					= null;

	//Creation
	//---------
	void Start()
	{
		// Trigger enemies initialize themselves; other enemies need Reset and then Init called
		// from outside.
		if (isColliderTriggerEnemy)
		{
			Reset();
			Init();
		}
	}

	void OnDestroy()
	{
		// Stops every pending Invoke, including CheckForRemoval, damage ticks and the idle
		// animation chain.
		CancelInvoke();
	}

	// Called when any collider hit another collider
	//----------------------------------------------
	void OnCollisionEnter(Collision other)
	{
		// Only terrain contacts count as ground.
		if (other.gameObject.CompareTag("Terrain"))
		{
			isGrounded 	= true;
			inAirTime 	= 0.0f;
		}
	}

	// Called when any collider to end to touch another collider
	//----------------------------------------------------------
	void OnCollisionExit(Collision other)
	{
		if (other.gameObject.CompareTag("Terrain"))
			isGrounded = false;
	}

	// Update is called once per frame
	//--------------------------------
	void  Update ()
	{
		if (state == Constants.EnemyState.kEnemyRunning || state == Constants.EnemyState.kEnemyChangingDirection || state == Constants.EnemyState.kEnemyAttacking)
		{
			if ((state == Constants.EnemyState.kEnemyAttacking || state == Constants.EnemyState.kEnemyRunning) && canAttack == true)
				CheckForAttack();

			// Obstacle turning and slope tilt pause while attacking or while GameController blocks
			// interaction.
			if (state != Constants.EnemyState.kEnemyAttacking && GameController.SharedController().CanInteract)
			{	
				CheckInFront();
				RotateOnSlope();
			}
		}

		// Air time is tracked in every state, so falling dead enemies also get the gravity
		// override.
		UpdateAirTime();
	}

	// FixedUpdate is called once per physic tick
	//-------------------------------------------
	void FixedUpdate()
	{
		DoPhysics();
	}

	// Increase collider height of flying enemies 
	// ------------------------------------------
	void IncreaseColliderHeight()
	{
		if (canFly)
		{
			BoxCollider collider = GetComponent<BoxCollider>();
			collider.size = new Vector3(collider.size.x, flyingColliderHeight, collider.size.z);
		}
	}

	// Reduce collider height of flying enemies 
	// ----------------------------------------
	void DecreaseColliderHeight()
	{
		if (canFly)
		{
			BoxCollider collider = GetComponent<BoxCollider>();
			collider.size = new Vector3(collider.size.x, normalColliderHeight, collider.size.z);
		}
	}

	// Check state if can attack player or not 
	// ---------------------------------------
	void CheckForAttack()
	{
		float distance = Vector3.Distance(myTransform.position, playerTransform.position);

		if (distance <= distanceCheckValue)
		{
			// Set-up runs only on entering the attack. Later frames in range only turn toward the
			// player.
			if (state != Constants.EnemyState.kEnemyAttacking)
			{
				state = Constants.EnemyState.kEnemyAttacking;
				animation[attackAnimName].speed = attackAnimSpeed;
				CancelInvoke("ContinueIdleAnimation");
				animation.CrossFade(attackAnimName);
				DecreaseColliderHeight();

				// Cancelled first so that re-entering the attack never stacks a second damage
				// timer.
				CancelInvoke("DecreasePlayerHealth");

				CheckForPlayerRotation();
				float animLenght = animation.GetClip(attackAnimName).length;
				// Damage ticks at half the clip length and then every half length. A 1.2 s clip
				// ticks at 0.6 s and every 0.6 s after, twice per loop.
				InvokeRepeating("DecreasePlayerHealth", animLenght / 2, animLenght / 2);
				if (attackSource)
					attackSource.Play();
			}

			targetDir = Vector3.Normalize(playerTransform.position - myTransform.position);
			// Turns gradually, covering a fraction of 2 × deltaTime of the way each frame.
			myTransform.forward = Vector3.Slerp(myTransform.forward, targetDir, Time.deltaTime * 2);
		}
		else if (state == Constants.EnemyState.kEnemyAttacking && distance >= distanceCheckValue * 2)
		{
			// Reached only at twice distanceCheckValue, so small moves near the edge do not toggle
			// the attack.
			CancelInvoke("DecreasePlayerHealth");
			if (!isColliderTriggerEnemy)
				BecomeSafe();
			else
				Provoked(true);
		}
	}

	// Makes player stop looking at this enemy
	//----------------------------------------
	void StopLooking()
	{
		playerTransform.GetComponent<KTPlayer>().StopLookAt(gameObject.GetComponent<Enemy>());
	}

	// creates a look-at point for player
	//-----------------------------------
	void CheckForPlayerRotation()
	{
		KTPlayer player = playerTransform.GetComponent<KTPlayer>();
		shouldStopLooking = player.MakeLookAt(gameObject.GetComponent<Enemy>());
	}

	// Causes damage to player if its in the range
	//--------------------------------------------
	void DecreasePlayerHealth()
	{
		float distance = Vector3.Distance(myTransform.position, playerTransform.position);
		KTPlayer player = playerTransform.GetComponent<KTPlayer>();

		// A tick deals damage only while attacking, in range and when the player accepts damage.
		if (state == Constants.EnemyState.kEnemyAttacking && player.CanTakeDamage() && distance <= distanceCheckValue)
		{
			GameController.SharedController().ApplyPlayerDamage(damageValue/2);
			player.TakeDamage();
			CheckForPlayerRotation();
		}
		else if (!player.CanTakeDamage())
			BecomeSafe();
		else if (!shouldStop)
		{
			// The tick fired out of range or after the attack ended. Unless the enemy is stopped,
			// it goes idle, and trigger enemies resume chasing.
			BecomeSafe();
			if (isColliderTriggerEnemy)
				Provoked(true);
		}
	}

	// Linecast function for enemy rotation
	//-------------------------------------
	void CheckInFront()
	{	
		RaycastHit hit;
		float upVal = 0f;

		// extents.y / 2 is a quarter of the collider height. Small enemies cast from above centre:
		// with extents.y 1 and multiplier 2, the start is 1 unit up. Other enemies cast from half
		// an extent below centre.
		if (isSmall)
			upVal = collider.bounds.extents.y / 2 * smallColliderMultiplier;
		else
			upVal = -(collider.bounds.extents.y / 2);

		bool isLinecast = Physics.Linecast(new Vector3(collider.bounds.center.x, collider.bounds.center.y + upVal, collider.bounds.center.z), lineCastEnd.position, out hit);

		if (isLinecast)
		{
			if (hit.transform.CompareTag("Player") || hit.transform.GetComponent<Enemy>() || hit.transform.CompareTag("Terrain"))
			{
				if (hit.transform.gameObject != gameObject)
				{
					if (state != Constants.EnemyState.kEnemyChangingDirection)
						state = Constants.EnemyState.kEnemyChangingDirection;
					
					// Spins at 1000 degrees per second about Y until the line is clear. A clear
					// line then returns the state to Running.
					myTransform.Rotate(Vector3.up * Time.deltaTime * 1000);
				}
			}
		}
		else if (state == Constants.EnemyState.kEnemyChangingDirection)
			state = Constants.EnemyState.kEnemyRunning;
	}

	// Called periodically to check enemy position and control death precondition.
	//-------------------------------------------
	void CheckForRemoval()
	{
		if (!isSafe)
		{
			float distance = Vector3.Distance(myTransform.position, playerTransform.position);
			// Non-attackers go safe beyond 100 units, attackers beyond 30.
			float checkDistance = 100;

			if (canAttack)
				checkDistance = 30;

			if (distance > checkDistance && !isColliderTriggerEnemy)
				BecomeSafe();
		}

		// Leaving past the terrain's maximum X or Z kills the enemy silently, without sound,
		// unlocks or stats.
		if (myTransform.position.x > GameController.SharedController().maxTerrainXPos ||
		    myTransform.position.z > GameController.SharedController().maxTerrainZPos)
			Die(false);
	}

	// Update in-air time parameter for gravity factors
	//-------------------------------------------------
	void UpdateAirTime()
	{
		if (!isGrounded)
			inAirTime += Time.deltaTime;
	}

	// Check state that given parameter is on left or not according to enemy pivot
	//----------------------------------------------------------------------------
	Boolean isPlayerOnLeft()
	{
		// A negative local X means the player is to the enemy's left.
		if (myTransform.InverseTransformPoint(playerTransform.position).x < 0)
			return true;

		return false;
	}

	// Calculate initial direction of enemy (foward if attacking or player-foward)
	//---------------------------------------
	void CalculateInitialDirection()
	{
		// Attackers keep their own heading; others start along the player's facing.
		if (canAttack == true)
			targetDir = myTransform.forward;
		else
			targetDir = playerTransform.forward;
	}

	// Decides enemy move direction
	//-----------------------------
	void CalculateMoveDirection()
	{
		Vector3 relativeDelta 	= (myTransform.position - playerTransform.position);
		relativeDelta.Normalize();
		// TransformDirection ignores scale, so this is about (0, 0, 1). The resulting target is
		// forward bent 0.4 sideways, away from the player's side.
		Vector3 dir				= myTransform.InverseTransformDirection(myTransform.forward);

		// Steers only when the normalized offset has a vertical part beyond ±0.02. Otherwise
		// targetDir keeps its last value.
		if (relativeDelta.y > 0.02f || relativeDelta.y < -0.02f)
		{
			if (isPlayerOnLeft())
				targetDir = myTransform.TransformDirection(new Vector3(0.4f, dir.y, dir.z));
			else
				targetDir = myTransform.TransformDirection(new Vector3(-0.4f, dir.y, dir.z));
		}
	}

	// Control rigid body physics 
	//---------------------------
	void DoPhysics()
	{
		// ChangingDirection and Attacking get no velocity here; CheckInFront and CheckForAttack
		// turn those enemies.
		if ((state == Constants.EnemyState.kEnemyRunning  || state == Constants.EnemyState.kEnemyIdle || state == Constants.EnemyState.kEnemyDead))
		{
			if (state == Constants.EnemyState.kEnemyRunning)
			{
				if (canAttack == true)
				{
					// Y is zeroed so chasers do not aim up or down.
					targetDir = Vector3.Normalize(playerTransform.position - myTransform.position);
					targetDir.y = 0;
				}
				else
					CalculateMoveDirection();
				
				if (!shouldStop)
				{
					myTransform.forward = Vector3.Slerp(myTransform.forward, targetDir, Time.deltaTime * 2);
					// Called from FixedUpdate, so deltaTime is the fixed step. For example, speed
					// 500 at 0.02 s gives 10 units/s.
					myRigidbody.velocity = myTransform.forward * speed * Time.deltaTime;
				}
				else
				{
					// Brakes by 10 × fixedDeltaTime of the remaining velocity each step and keeps
					// a looping stand animation.
					myRigidbody.velocity	= Vector3.Lerp(myRigidbody.velocity, Vector3.zero, Time.fixedDeltaTime * 10);

					if (canAttack)
					{
						if (!animation.IsPlaying(attackAnimName))
							animation.CrossFade(attackAnimName);
					}
					else if (!animation.IsPlaying(idleAnimName[0]))
						animation.CrossFade(idleAnimName[0]);
				}
			}
			else if (canFly && state == Constants.EnemyState.kEnemyDead)
			{
				// A dead flier drops at 10 units/s until it touches terrain.
				if (!isGrounded)
					myRigidbody.velocity = new Vector3(0f, -10, 0);
			}

			// Once airborne for over 0.5 s, a running enemy keeps its X and Z velocity and gets a
			// Y of minus the absolute Z velocity; a Z of 8 gives a Y of −8. Other states fall at
			// 50.
			if (inAirTime > 0.5f)
			{
				float gravityY = myRigidbody.velocity.z;
				if (gravityY > 0)
					gravityY *= -1;
				
				Vector3 gravity = new Vector3(myRigidbody.velocity.x, gravityY, myRigidbody.velocity.z);
				if (state != Constants.EnemyState.kEnemyRunning)
					gravity = new Vector3(0f, -50, 0);

				myRigidbody.velocity = gravity;
			}
		}
	}

	// calculates slope rotation of enemy
	//-----------------------------------
	void RotateOnSlope()
	{
		RaycastHit hit;
		// Probes down a full collider height from centre, so only nearby ground counts.
		Ray ray = new Ray(collider.bounds.center, Vector3.down);

		if (Physics.Raycast(ray, out hit, collider.bounds.extents.y * 2))
		{
			if (hit.transform.tag.Equals("Terrain")) 
			{
				Quaternion tilt = Quaternion.FromToRotation(transform.up, hit.normal) * myTransform.rotation;
				tilt.eulerAngles = new Vector3 (tilt.eulerAngles.x, tilt.eulerAngles.y, myTransform.rotation.z);

				// Eases toward alignment with the ground normal at 4 × deltaTime per frame.
				myTransform.rotation = Quaternion.Lerp(myTransform.rotation, tilt, Time.deltaTime * 4);

			}
			else
				myTransform.localEulerAngles = new Vector3 (0, myTransform.localEulerAngles.y, 0);
		}
	}

	// called when any enemy die
	//--------------------------
	void Die(bool shouldPlaySound)
	{
		// Die can run before any kill, as the silent calls from Init and CheckForRemoval show. It
		// sets Dead, which makes Remove proceed.
		energyBar.gameObject.SetActive(false);
		state 				 				= Constants.EnemyState.kEnemyDead;
		myRigidbody.velocity 				= Vector3.zero;

		// Fliers keep Y unfrozen so they can fall.
		if (canFly)
			myRigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
		else
			myRigidbody.constraints 		= RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePosition;

		// Only ApplyDamage passes true, so sound and boss unlocks happen only on kills.
		if (shouldPlaySound)
		{
			if (deathSource)
				deathSource.Play();
			
			// Bosses are recognised by GameObject name.
			if (myTransform.name.Equals("BigCROCODILE"))
				Controller.UnlockCrocBoss();
			else if (myTransform.name.Equals("BigBat"))
				Controller.UnlockBatBoss();
			else if (myTransform.name.Equals("BigBEAR"))
				Controller.UnlockBearBoss();
			else if (myTransform.name.Equals("Prefab_White_HorseBig"))
				Controller.UnlockHorseBoss();
		}

		// Enemies with a death clip animate. Enemies without one show dieEffect and hide their
		// renderer.
		if (animation[deathAnimName] != null)
		{
			CancelInvoke("ContinueIdleAnimation");
			animation.CrossFade(deathAnimName);
			DecreaseColliderHeight();
		}
		else if (dieEffect != null)
		{
			collider.isTrigger = true;

			// Turning the effect off first makes it restart if it was left active.
			if (dieEffect.activeSelf)
				dieEffect.SetActive(false);
			
			dieEffect.SetActive(true);
			StartCoroutine(TurnOffRenderer());
		}

		// The tag is cleared so tag-based lookups skip the corpse; Init sets it again.
		gameObject.tag = "Untagged";
		StopLooking();
	}

	// Turns off renderer component during death effect for non-model enemies
	//------------------------------------------------------------------------
	IEnumerator TurnOffRenderer()
	{
		// Gives the die effect a quarter second before the model disappears.
		yield return new WaitForSeconds(0.25f);

		if (gameObject.GetComponentInChildren<Renderer>())
			gameObject.GetComponentInChildren<Renderer>().enabled = false;
	}
	
	// Update data when any enemy die
	//-------------------------------
	void UpdateStats()
	{
		Controller.UpdateKills(typeNumber, 1);
		Controller.UpdateCurrency(rewardValue);
		GameController.SharedController().UpdateData(rewardValue, type, extra);
	}

	// Called to play idle animation when enemy state is idle
	//-------------------------------------------------------
	void PlayIdleAnimation()
	{
		// Idle loop: idle[0] plays, then idle[1] after its length, then back through
		// RepeatIdleAnimation. The loop stops once the state leaves Free or Idle.
		if (state == Constants.EnemyState.kEnemyFree || state == Constants.EnemyState.kEnemyIdle)
		{
			animation.CrossFade(idleAnimName[0]);
			DecreaseColliderHeight();

			if (idleAnimName.Length > 1)
			{
				CancelInvoke("ContinueIdleAnimation");
				float lenght = animation[idleAnimName[0]].length;
				// Provoked, CheckForAttack and Die cancel this call when they take over the
				// animation.
				Invoke("ContinueIdleAnimation", lenght);
			}
		}
	}

	// same as above
	//--------------
	void ContinueIdleAnimation()
	{
		if (state == Constants.EnemyState.kEnemyFree || state == Constants.EnemyState.kEnemyIdle)
		{
			animation.CrossFade(idleAnimName[1]);
			DecreaseColliderHeight();
			float lenght = animation[idleAnimName[1]].length;
			Invoke("RepeatIdleAnimation", lenght);
		}
	}

	// same as above
	//--------------
	void RepeatIdleAnimation()
	{
		PlayIdleAnimation();
	}

	// Rat-spesific function to stop spilling blood (old version)
	//-----------------------------------------------------------
	IEnumerator StopBlood()
	{
		yield return new WaitForSeconds(1);
		bloodEffect.SetActive(false);
	}

	// spesific func for debugging
	//----------------------------
	void  OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawLine(new Vector3(collider.bounds.center.x, collider.bounds.center.y - collider.bounds.extents.y/2, collider.bounds.center.z), lineCastEnd.position);
	}

	// Provoke method for outer classes
	//---------------------------------
	public void Provoked(bool isForced = false)
	{
		// Forcing bypasses the Idle requirement, but a dead enemy is never revived.
		if ((state == Constants.EnemyState.kEnemyIdle || isForced) && state != Constants.EnemyState.kEnemyDead)
		{
			// Uses the state before Running is set.
			CalculateInitialDirection();
			state 	= Constants.EnemyState.kEnemyRunning;
			CancelInvoke("ContinueIdleAnimation");
			animation.CrossFade(runningAnimName);
			IncreaseColliderHeight();
		}
	}

	// Reset variables of enemy 
	//-------------------------
	public void Reset()
	{
		shouldStopLooking	= false;

		CancelInvoke();
		
		// The player transform is fetched once and kept across later Resets.
		if (GameController.SharedController().player != null && playerTransform == null)		
			playerTransform 	= GameController.SharedController().player.transform;
		
		state 				= Constants.EnemyState.kEnemyFree;
		
		// The state is already Free here, so idle plays.
		PlayIdleAnimation();

		health 				= maxHealth;
		inAirTime			= 0.0f;
		shouldStop			= false;
		isGrounded 			= true;
		collider.isTrigger	= false;
		// Init and the physics code rely on these cached references, so Reset has to run first.
		myTransform			= transform;
		myRigidbody			= rigidbody;

		if (enemyRenderer == null)
			enemyRenderer 	= GetComponentInChildren<Renderer>();

		typeNumber			= GameController.SharedController().GetEnemyTypeNumber(type);
		animation[runningAnimName].speed = runAnimSpeed;

		// Rotation stays frozen and position is unfrozen again, which undoes Stop and Die.
		myRigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezeRotationY;

		float upVal = 0f;
		if (isSmall)
			upVal = collider.bounds.extents.y / 2 * smallColliderMultiplier;
		else
			upVal = -(collider.bounds.extents.y / 2);

		if (gameObject.GetComponentInChildren<Renderer>() && !gameObject.GetComponentInChildren<Renderer>().enabled)
			gameObject.GetComponentInChildren<Renderer>().enabled = true;

		// Puts the line's end at the same height as CheckInFront's start, so the probe is
		// horizontal.
		lineCastEnd.position = new Vector3(lineCastEnd.position.x, collider.bounds.center.y + upVal, lineCastEnd.position.z);

		// Pooled enemies stay inactive until placed and initialised.
		if (!isColliderTriggerEnemy)
			gameObject.SetActive(false);
	}

	// Prepares enemy to be placed on terrain and start checks
	//--------------------------------------------------------
	public void Init()
	{
		shouldStopLooking				= false;
		// Enemies start safe and become targets only through the IsSafe setter.
		isSafe							= true;
		myTransform.eulerAngles			= Vector3.zero;
		gameObject.tag					= GameController.SharedController().GetEnemyTag(type);
		state 							= Constants.EnemyState.kEnemyIdle;
		energyBar.gameObject.SetActive(true);
		energyBar.SetValueMax(maxHealth);
		energyBar.SetValueCurrent(health);

		FilledRenderer3D filled3D 		= energyBar.gameObject.GetComponent<FilledRenderer3D>();
		filled3D.textureBarColor 		= Color.green;

		if (!isColliderTriggerEnemy)
		{
			RaycastHit hit;
			// Drops the enemy to the ground below. Anything other than Terrain or Water, or
			// nothing at all, kills it silently and removes it.
			if (Physics.Raycast(myTransform.position, Vector3.down, out hit, Mathf.Infinity))
			{
				if (hit.transform.tag.Equals("Terrain") || hit.transform.tag.Equals("Water"))
					myTransform.position = hit.point;
				else
				{
					Die(false);
					Remove();
				}
			}
			else
			{
				Die(false);
				Remove();
			}
		}

		DecreaseColliderHeight();
		isGrounded = true;

		// The check period in seconds matches the distance rule: shorter for attackers.
		int time = 5;
		
		if (canAttack)
			time = 2;
		
		InvokeRepeating("CheckForRemoval", time, time);
	}

	// called when any enemy destinated not to be player as a target (mostly in call back for running/attack states)
	//--------------------------------------------------------------
	public void BecomeSafe()
	{
		// Only chasing or attacking enemies can go idle; other states are left as they are.
		if (state == Constants.EnemyState.kEnemyRunning || state == Constants.EnemyState.kEnemyAttacking)
		{
			isSafe 		= true;
			state 		= Constants.EnemyState.kEnemyIdle;
			PlayIdleAnimation();
			StopLooking();
		}
	}

	// called when an enemy takes damage
	//----------------------------------
	public bool ApplyDamage(int playerDamage)
	{
		bool retVal = false;

		if (state != Constants.EnemyState.kEnemyDead)
		{
			health -= playerDamage;
			energyBar.SetValueCurrent(health);

			// Returns true only for the killing hit. Later hits on the dead enemy are ignored and
			// return false.
			if (health <= 0)
			{
				Die(true);
				UpdateStats();
				retVal = true;
			}
			else if (health <= 35)
			{
				// The bar turns red at a fixed 35 health, not a share of maxHealth. With the
				// default 80, that is below about 44%.
				FilledRenderer3D fill3d = energyBar.gameObject.GetComponent<FilledRenderer3D>();

				if (fill3d.textureBarColor != Color.red)
					fill3d.textureBarColor  = Color.red;
			}
		}
		
		return retVal;
	}

	// Called after enemy death. Reduces enemy count and sets gameobject deactive
	//---------------------------------------------------------------------------
	public void Remove()
	{
		// Only a dead enemy is removed, and trigger enemies are not counted by GameController.
		if (state == Constants.EnemyState.kEnemyDead)
		{
			if (!isColliderTriggerEnemy)
				GameController.SharedController().ReduceEnemies(gameObject.GetComponent<Enemy>());

			gameObject.SetActive(false);
		}
	}

	// Check if enemy can provoke (goes into attack mode)
	//---------------------------------------------------
	public bool CanProvoke()
	{
		if (state == Constants.EnemyState.kEnemyIdle && !isColliderTriggerEnemy)
			return true;

		return false;
	}

	// Getter function returns enemy's state
	//--------------------------------------
	public bool IsFree()
	{
		if (state == Constants.EnemyState.kEnemyFree)
			return true;

		return false;
	}

	// Stops enemy movement
	//---------------------
	public void Stop()
	{
		// Idempotent. Reset is what clears the flag and unfreezes the position.
		if (!shouldStop)
		{
			shouldStop				= true;
			myRigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePosition;
		}
	}
	
	// AUTO PROPS BEGIN
	//-----------------

	public bool IsSafe
	{
		get
		{
			return isSafe;
		}
		set
		{
			isSafe = value;
		}
	}

	public Constants.EnemyType Type
	{
		get
		{
			return type;
		}
	}

	public Constants.EnemyState State
	{
		get
		{
			return state;
		}
	}

	public bool IsVisible
	{
		get
		{
			// Uses the renderer cached by the first Reset.
			return enemyRenderer.isVisible;
		}
	}

	public bool IsHealthZero
	{
		get
		{
			// Also true after overkill, because health can go negative.
			if (health <= 0)
				return true;

			return false;
		}
	}
}
