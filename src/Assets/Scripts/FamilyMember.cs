/*
 * Drives one family-member helper as a state machine held in state, with movement and attacks in
 * FixedUpdate and sensing in Update. A member is either unlocked from the start and placed at
 * homeTransform, or becomes usable when the player bumps into it while idle. Help sends it running
 * toward a point near a target enemy; once close it stops the enemy and damages it every physics
 * step, then goes idle, and ReturnBack runs it home. While running, returning, sidestepping or
 * attacking, a forward raycast makes it sidestep live enemies and trees and drop the target once
 * that enemy is inactive or out of health. State changes go through SetStateAndAnim, which also
 * picks the animation clip by index.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/*
 *  This script is the class of family member around the player. Every behaviour is integrated with here
 */
public class FamilyMember : MonoBehaviour{

	// Public members
	
	//-----------------------------------------
	// GameObjects
	
	public GameObject model;

	/// <summary>
	/// Point the member runs back to and, when already unlocked, starts at.
	/// </summary>
	public Transform homeTransform;

	/// <summary>
	/// Played once when Unlock succeeds.
	/// </summary>
	public AudioSource speakSource;
	
	//-----------------------------------------
	// Integers
	
	public int familyNumber;
	
	//-----------------------------------------
	// Floats
	
	public float speed;
	
	// Private members
	
	//-----------------------------------------
	// Transforms
	
	private Transform myTransform;
	/// <summary>
	/// Enemy transform set by Help; FixedUpdate and CheckInFront read an Enemy component from it.
	/// </summary>
	private Transform targetTransform;
	
	//-----------------------------------------
	// Rigidbody
	
	private Rigidbody myRigidBody;
	
	//------------------------------------------
	// Others
	
	private Constants.FamilyMemberState state;
	/// <summary>
	/// State to restore when a sidestep ends; written only on the first entry into
	/// kFamilyMemberChangingDirection.
	/// </summary>
	private Constants.FamilyMemberState prevState;
	/// <summary>
	/// Clip names in the Animation component's order; callers use 0 for idle, 1 for running and 2
	/// for attacking.
	/// </summary>
	private List<string> animations;
	
	//-----------------------------------------
	// Booleans
	
	private bool canHelp;
	/// <summary>
	/// Set by collisions with Terrain or Water objects; UpdateAirTime counts time only while it is
	/// false.
	/// </summary>
	private bool isGrounded;
	private bool isHelping;
	private bool isWaitingForAttack;
	
	//------------------------------------------
	// Floats
	
	private float inAirTime;
	/// <summary>
	/// Absolute distance from the target along the offset direction Help was given.
	/// </summary>
	private float posChangeVal;
	
	// Vectors
	
	private Vector3 targetDirection;
	/// <summary>
	/// Reset to zero by Help and updated each running or sidestepping physics step.
	/// </summary>
	private Vector3 myLastPos;
	
	// Renderer
	
	private Renderer childRenderer;
	
	/******************************************************************************************/
	
	void Start(){
		// Cached once; Help and the physics callbacks depend on these and on the list filled by
		// GetAllAnimations.
		myTransform = transform;
		myRigidBody = rigidbody;
		animations = new List<string>();
		GetAllAnimations();
		
		// Starting from Free lets BecomeIdle switch to Idle, play clip 0 and freeze the rigidbody.
		state = Constants.FamilyMemberState.kFamilyMemberFree;
		BecomeIdle();
		
		if(Controller.IsFamilyMemberUnlocked(familyNumber)){
			myTransform.position = homeTransform.position;
			// Takes the player's yaw while keeping its own tilt.
			myTransform.eulerAngles = new Vector3(myTransform.eulerAngles.x , GameController.SharedController().player.transform.localEulerAngles.y , myTransform.eulerAngles.z);
			
			canHelp = true;
		}else{
			canHelp = false;
		}
		
		isGrounded = true;
		isHelping = false;
		isWaitingForAttack = false;
		
		childRenderer = GetComponentInChildren<Renderer>();
	}
	
	/******************************************************************************************/
	
	void Update(){
		// Slope alignment and air time run every frame; obstacle checks only while moving or
		// attacking.
		RotateOnSlope();
		UpdateAirTime();
		
		if(state == Constants.FamilyMemberState.kFamilyMemberRunning || state == Constants.FamilyMemberState.kFamilyMemberRunningBack
			|| state == Constants.FamilyMemberState.kFamilyMemberChangingDirection || state == Constants.FamilyMemberState.kFamilyMemberAttacking){
			CheckInFront();
		}
	}
	
	/******************************************************************************************/
	
	/*
	 *  Rotates the model according to the surface below the model.
	 */
	private void RotateOnSlope(){
		RaycastHit groundHit;
		
		// Ray from the collider centre down twice the half-height, so it only reaches ground just
		// below the member.
		Ray myRay = new Ray(collider.bounds.center , Vector3.down);
		
		if(Physics.Raycast(myRay , out groundHit , collider.bounds.extents.y*2)){
			// Terrain and water tilt the member toward the surface normal, easing at twice
			// deltaTime per frame; any other hit levels it to pure yaw.
			if(groundHit.transform.tag.Equals("Terrain") || groundHit.transform.tag.Equals("Water")){
				Quaternion targetRotation = Quaternion.FromToRotation( transform.up , groundHit.normal ) * myTransform.rotation;
				targetRotation.eulerAngles = new Vector3( targetRotation.eulerAngles.x , targetRotation.eulerAngles.y , myTransform.rotation.z);
				myTransform.rotation = Quaternion.Lerp(myTransform.rotation , targetRotation , Time.deltaTime * 2);
			}else{
				myTransform.localEulerAngles = new Vector3(0 , myTransform.localEulerAngles.y , 0);
			}
		}
	}
	
	/******************************************************************************************/
	
	/*
	 *  Check if something is in the direction of the movement.
	 */
	private void CheckInFront(){
		RaycastHit hit;
		// Casts from halfway down toward the collider's bottom, two units along the facing
		// direction.
		float upVal = -(collider.bounds.extents.y / 2);
		
		bool seen = Physics.Raycast( new Vector3(collider.bounds.center.x , collider.bounds.center.y + upVal , collider.bounds.center.z ) , transform.forward , out hit , 2 );
		if( seen ){
			if(hit.transform.GetComponent<Enemy>() || hit.transform.CompareTag("Tree")){
				// Skips hits on the member's own collider.
				if(hit.transform.gameObject != gameObject){
					if(hit.transform.GetComponent<Enemy>()){
						if(hit.transform.GetComponent<Enemy>().State != Constants.EnemyState.kEnemyDead){
							ChangeDirection(hit);
						}else{
							// A dead enemy in front does not block: a running sidestep ends and
							// the earlier state returns.
							if(state == Constants.FamilyMemberState.kFamilyMemberChangingDirection)
								state = prevState;
							if(state == Constants.FamilyMemberState.kFamilyMemberIdle){
								SetStateAndAnim (state , 0);
							}else if(state == Constants.FamilyMemberState.kFamilyMemberAttacking){
								SetStateAndAnim (state , 2);
							}
							
							// An inactive target, or an active one with no health left, sends the
							// member idle by force, which lets it leave Attacking.
							if(targetTransform && targetTransform.gameObject.activeSelf ){
								if(targetTransform.GetComponent<Enemy>().IsHealthZero){
									BecomeIdle(true);
								}
							}else if(targetTransform){
								BecomeIdle(true);
							}
						}
					}else{
						ChangeDirection(hit);
					}
				}
			}
		}else if(state == Constants.FamilyMemberState.kFamilyMemberChangingDirection){
			// A clear path ends a sidestep, restoring the state saved by ChangeDirection.
			state = prevState;
		}else if(targetTransform){
			if(targetTransform.gameObject.activeSelf ){
				if(targetTransform.GetComponent<Enemy>().IsHealthZero){
					BecomeIdle (true);
				}
			}else{
				BecomeIdle (true);
			}
		}
	}
	
	/******************************************************************************************/
	
	/*
	 *  Changes the direction of the model according to the point that is hit.
	 */
	private void ChangeDirection(RaycastHit hit){
		if(state != Constants.FamilyMemberState.kFamilyMemberChangingDirection){
			// Saving only on entry keeps prevState from being overwritten with
			// kFamilyMemberChangingDirection on repeated hits.
			prevState = state;
			state = Constants.FamilyMemberState.kFamilyMemberChangingDirection;
		}
		// Local x of the obstacle tells its side: positive x, to the right, makes the member step
		// left, and the reverse.
		Vector3 direction = myTransform.InverseTransformPoint( hit.transform.position );
		
		Vector3 posVal = Vector3.zero;
		if(direction.x > 0)
			posVal = -myTransform.right;
		else
			posVal = myTransform.right;
		
		// Moves a fraction of one unit each frame, about 0.083 units at 60 frames per second.
		myTransform.position = Vector3.Lerp(myTransform.position , myTransform.position + posVal, Time.deltaTime * 5);
	}
	
	/******************************************************************************************/
	
	/*
	 *  Returns back to the home transform.
	 */
	private void GoBackHome(){
		// Releases the FreezeAll set by BecomeIdle so the rigidbody can move, while rotation stays
		// under script control.
		myRigidBody.constraints = RigidbodyConstraints.FreezeRotationX | 
				RigidbodyConstraints.FreezeRotationY | 
				RigidbodyConstraints.FreezeRotationZ;
		myRigidBody.velocity = Vector3.zero;
		// Forced so an attacking member can still be sent home.
		SetStateAndAnim( Constants.FamilyMemberState.kFamilyMemberRunningBack , 1 , true);		
	}
	
	private void FixedUpdate(){
		if(state == Constants.FamilyMemberState.kFamilyMemberRunning){
			Vector3 forceVector = Vector3.zero;
			
			// Aim point offset from the target in its own space by (x, y, 1) of targetDirection
			// scaled by posChangeVal; direction (1, 0, z) with posChangeVal 2 gives 2 units right
			// and 2 ahead of the target.
			Vector3 targetPos = targetTransform.position + targetTransform.TransformDirection( new Vector3( targetDirection.x , targetDirection.y , 1) ) * posChangeVal;
			
			float startDistVal = 1.5f;
			float distVal = Vector3.Distance(targetPos  , myTransform.position);
			float stuckVal = Vector3.Distance(myTransform.position , myLastPos);
			
			// Within 1.5 units it halts, faces the target, stops the enemy and switches to
			// attacking with clip 2.
			if(distVal < startDistVal){
				myRigidBody.velocity = Vector3.zero;
				myTransform.LookAt(targetTransform);
				targetTransform.GetComponent<Enemy>().Stop ();
				SetStateAndAnim(Constants.FamilyMemberState.kFamilyMemberAttacking , 2);
			}else{
				Vector3 forceDir = Vector3.Normalize(targetPos - myTransform.position);
				forceDir.y = 0;
				// forceDir loses its vertical part so turning stays horizontal, easing at five
				// times fixedDeltaTime per step.
				myTransform.forward = Vector3.Slerp(myTransform.forward , forceDir , Time.fixedDeltaTime *5);
				
				// Velocity is set directly; within 10 units of the aim point speed drops to three
				// quarters. Example: speed 500 with fixedDeltaTime 0.02 gives 10 units per second,
				// 7.5 near the target.
				if(distVal < 10)
					forceVector = myTransform.forward * speed * 0.75f * Time.fixedDeltaTime;
				else
					forceVector = myTransform.forward * speed * Time.fixedDeltaTime;
				
				// A return of -1 keeps the y from forward; after more than 0.25 seconds airborne y
				// becomes -5 to pull the member down.
				float yDir = GetMoveDownValue();
				if(yDir != -1){
					forceVector.y = yDir;
				}
	
				myRigidBody.velocity = forceVector;
			}
			
			myLastPos = myTransform.position;
		}else if(state == Constants.FamilyMemberState.kFamilyMemberAttacking){
			myRigidBody.velocity = Vector3.zero;
			
			if(targetTransform.gameObject.activeSelf && targetTransform.GetComponent<Enemy>().State != Constants.EnemyState.kEnemyDead){
				// Damage lands every physics step as a twentieth of the player's strength,
				// truncated: strength 100 deals 5, strength under 20 deals 0.
				bool ret = targetTransform.GetComponent<Enemy>().ApplyDamage((int)(Controller.GetStrength() * 0.05f));
				// A true result from ApplyDamage ends the attack.
				if(ret)
					BecomeIdle(true);
			}else{
				BecomeIdle(true);
			}
		}else if(state == Constants.FamilyMemberState.kFamilyMemberRunningBack){
			Vector3 forceVector = Vector3.zero;
			
			Vector3 homeTransformPos = homeTransform.position;
			
			float startPointVal = 2;
			float distVal = Vector3.Distance(homeTransformPos , myTransform.position);
			
			// Arrives when within 2 units of home, then idles unforced.
			if(distVal < startPointVal){
				BecomeIdle(false);
			}else{
				Vector3 forceDir = Vector3.Normalize(homeTransformPos - myTransform.position);
				forceDir.y = 0;
				myTransform.forward = Vector3.Slerp(myTransform.forward , forceDir , Time.fixedDeltaTime *5);
				
				forceVector = myTransform.forward * speed * Time.fixedDeltaTime;
				
				float yDir = GetMoveDownValue();
				if(yDir != -1)
					forceVector.y = yDir;
				myRigidBody.velocity = forceVector;
			}
		}else if(state == Constants.FamilyMemberState.kFamilyMemberChangingDirection){
			// A sidestep gets no movement here, since ChangeDirection moves it; this only drops a
			// target that is gone or out of health.
			if(targetTransform){
				if(targetTransform.gameObject.activeSelf ){
					if(targetTransform.GetComponent<Enemy>().IsHealthZero){
						BecomeIdle(true);
					}
				}else{
					BecomeIdle(true);
				}
			}
			
			myLastPos = myTransform.position;
		}else if(state == Constants.FamilyMemberState.kFamilyMemberIdle){
			PlayAnimation(0);
		}
	}
	
	/******************************************************************************************/
	
	private float GetMoveDownValue(){
		// -1 is a sentinel for no override, checked by FixedUpdate.
		float yDir = -1;
		if(inAirTime > 0.25f){
			yDir = -5;
		}
		
		return yDir;
	}
	
	/******************************************************************************************/
	
	/*
	 *  Calculates how much time this model is in the air.
	 */
	private void UpdateAirTime(){
		// Air time is reset only by landing in OnCollisionEnter.
		if(!isGrounded){
			inAirTime += Time.deltaTime;
		}
	}
	
	/******************************************************************************************/
	
	/*
	 *  Changes the state to idle
	 */
	public void BecomeIdle(bool isForced = false){
		// Idle and Dead are left alone; otherwise the rigidbody is frozen entirely so an idle
		// member cannot be pushed.
		if(state != Constants.FamilyMemberState.kFamilyMemberIdle && state != Constants.FamilyMemberState.kFamilyMemberDead){
			SetStateAndAnim(Constants.FamilyMemberState.kFamilyMemberIdle , 0 , isForced);
			myRigidBody.constraints = RigidbodyConstraints.FreezeAll;
		}
	}
	
	/******************************************************************************************/
	
	/*
	 *  Unlocks the member.
	 */
	private void Unlock(){
		// Only an idle, locked member unlocks; the unlock is stored through Controller so later
		// Start calls place it at home.
		if(state == Constants.FamilyMemberState.kFamilyMemberIdle && canHelp == false && Controller.IsFamilyMemberUnlocked(familyNumber) == false){
			canHelp = true;
			
			Controller.UnlockFamilyMember(familyNumber);
			
			speakSource.Play();
			
			GoBackHome();
		}
	}
	
	/******************************************************************************************/
	
	/*
	 *  Look for second collider if there are collisioned with player.
	 */
	private void OnCollisionEnter(Collision other){
		// Player contact tries to unlock; ground contact resets the airborne timer.
		if(other.transform.CompareTag("Player")){
			Unlock();
		}else if(other.gameObject.CompareTag("Terrain") || other.gameObject.CompareTag("Water")){
			isGrounded = true;
			inAirTime = 0;
		}
	}
	
	private void OnCollisionExit(Collision other){
		if(other.gameObject.CompareTag("Terrain") || other.gameObject.CompareTag("Water") ){
			isGrounded = false;
		}
	}
	

	
	/******************************************************************************************/
	
	/*
	 *  Get all model animations in a list.
	 */
	private void GetAllAnimations(){
		// Iterating an Animation component yields its AnimationState entries in order.
		foreach(AnimationState aS in model.animation){
			animations.Add(aS.name);
		}
	}
	
	/******************************************************************************************/
	
	private float SetStateAndAnim(Constants.FamilyMemberState newState , int animNumber , bool isForcing = false){
		// Reads as (different state and not Dead or Attacking) or (forced and not Dead): leaving
		// Attacking needs isForcing and nothing leaves Dead. Returns the clip length, or -1 when
		// the change is refused.
		if(state != newState && state != Constants.FamilyMemberState.kFamilyMemberDead
			&& state != Constants.FamilyMemberState.kFamilyMemberAttacking || isForcing && state != Constants.FamilyMemberState.kFamilyMemberDead){
			
			state = newState;
			return PlayAnimation(animNumber);
		}else{
			return -1;
		}
	}
	
	/******************************************************************************************/
	
	/*
	 *  Plays the animation indexed byte the parameter.
	 */
	private float PlayAnimation(int index){
		// CrossFade only starts a clip that is not already playing, so calling this every physics
		// step while idle does not restart it.
		if(! model.animation.IsPlaying(animations[index]) ){
			model.animation.CrossFade(animations[index]);
		}

		return model.animation.GetClip(animations[index]).length;
	}

	/******************************************************************************************/
	
	/*
	 *  Sets the position of the model according to the family number.
	 */
	private void SetHelpingPosition(){
		float xPosVal = 0;
		// Any other familyNumber keeps offset 0, the same as member 2.
		switch(familyNumber){
		case 1:
			xPosVal = -0.1f;
			break;
		case 2:
			xPosVal = 0;
			break;
		case 3:
			xPosVal = 0.1f;
			break;
		case 4:
			xPosVal = 0.2f;
			break;
		}
		
		// Example: member 1 gives local (-0.1, 0, -1) × 40, 4 units left of and 40 behind the
		// player.
		Vector3 target = GameController.SharedController().player.transform.TransformPoint(new Vector3(xPosVal , 0 , -1) * 40);
		
		// Raycast from height 200 downward; the member moves only if Terrain is hit first.
		target.y = 200;
		
		RaycastHit groundHit;
		
		if(Physics.Raycast(target , Vector3.down , out groundHit)){
			if(groundHit.transform.tag.Equals("Terrain")){
				myTransform.position = groundHit.point;
			}
		}
	}
	
	/******************************************************************************************/
	
	public bool CanHelp{
		get{
			return canHelp;
		}
	}
	
	/******************************************************************************************/
	
	/*
	 *  If family member is helping player currently he /she can return back.
	 */
	public void ReturnBack(){
		if(isHelping){
			isHelping = false;
			GoBackHome();
		}
	}
	
	/******************************************************************************************/
	
	/*
	 *  First sets some variables then changes the state.
	 */
	public bool Help(float pChangeVal , Vector3 direction , Transform myTarget){
		bool playerReset = false;
		if(canHelp){
			// Ignored unless the member can help and is idle or returning home; otherwise false is
			// returned and nothing changes.
			if(state == Constants.FamilyMemberState.kFamilyMemberIdle || state == Constants.FamilyMemberState.kFamilyMemberRunningBack){
				myRigidBody.constraints = RigidbodyConstraints.FreezeRotationX | 
				RigidbodyConstraints.FreezeRotationY | 
				RigidbodyConstraints.FreezeRotationZ;
				
				pChangeVal = Mathf.Abs(pChangeVal);
				posChangeVal = pChangeVal;
				
				float dist = Vector3.Distance(myTransform.position , GameController.SharedController().player.transform.position);
				// A member more than 20 units away and off screen is moved behind the player
				// instead of running there, and true is returned.
				if(dist > 20 && childRenderer && !childRenderer.isVisible){
					playerReset = true;
					SetHelpingPosition();
				}
				
				targetDirection = direction;
				targetTransform = myTarget;
				
				myLastPos = Vector3.zero;
				
				SetStateAndAnim(Constants.FamilyMemberState.kFamilyMemberRunning , 1);
				
				isHelping = true;
			}
		}
		
		return playerReset;
	}
	
	/******************************************************************************************/
	
	public bool IsHelping{
		get{
			return isHelping;
		}
	}
	
}
