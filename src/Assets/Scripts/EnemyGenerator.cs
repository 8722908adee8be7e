/*
 * Keeps a pool of inactive Enemy instances built from the enemies prefab array and moves them into
 * the world around the player. Init sizes the pool from the per-type max counts, places a first
 * batch, then repeats PlaceRegularEnemies every ten seconds until StopGeneration or OnDestroy
 * cancels it. Each placement draws a weighted random type, takes a free pooled enemy of that type,
 * positions it relative to the player's transform and activates it, while totalEnemies counts how
 * many are out against the cap in maxEnemies. ReduceEnemies takes enemies back, resetting pooled
 * ones and destroying extra ones that AddSpecialEnemy created outside the pool.
 */
using UnityEngine;
using System.Collections.Generic;

/*
 *  This script controls when and from what type the enemy will be created and also places them in the world.
 */
public class EnemyGenerator : MonoBehaviour {

	// Public members
	
	//-----------------------------------------
	// GameObjects
	
	public Transform enemyPool ;
	/// <summary>
	/// Prefabs indexed by GenerateAllEnemies in the order bat, bear, horse, croc, doberman, wolf,
	/// rabbit, chicken, duck, so this array needs at least nine entries in that order.
	/// </summary>
	public Enemy[] enemies;

	//-----------------------------------------
	// Floats
	
	public float placementDifference;
	
	//-----------------------------------------
	// Integers
	
	public int maxBat;
	/// <summary>
	/// Pooled instance counts per type; all of them are generated, but only the doberman, wolf,
	/// rabbit, chicken, duck and bear counts feed the maxEnemies cap in Init.
	/// </summary>
	public int maxBear;
	public int maxHorse;
	public int maxCroc;
	public int maxDoberman;
	public int maxWolf;
	public int maxRabbit;
	public int maxChicken;
	public int maxDuck;
	
	
	// Private members
	
	//------------------------------------------------
	// Integers
	
	private int maxEnemies;
	/// <summary>
	/// Number of enemies currently placed by AddEnemy or AddColliderDefinedEnemy; ReduceEnemies
	/// lowers it, and PlaceEnemies adds nothing once it reaches maxEnemies.
	/// </summary>
	private int totalEnemies;
	
	//-----------------------------------------------
	// Others
	
	private List<Enemy> enemyList;
	
	/******************************************************************************************/
	
	void  Start(){
		
	}
	
	/******************************************************************************************/
	
	void  OnDestroy(){
		// Cancels the repeating PlaceRegularEnemies call that Init started.
		StopGeneration();
	}
	
	/******************************************************************************************/
	
	/*
	 *  Generates all the enemies into an object pool
	 */
	void  GenerateAllEnemies(){
		// The first argument is the index into enemies, so each call pairs a prefab slot with its
		// count; a count of zero or less adds none.
		GenerateEnemies(0, maxBat);
		GenerateEnemies(1, maxBear);
		GenerateEnemies(2, maxHorse);
		GenerateEnemies(3, maxCroc);
		GenerateEnemies(4, maxDoberman);
		GenerateEnemies(5, maxWolf);
		GenerateEnemies(6, maxRabbit);
		GenerateEnemies(7, maxChicken);
		GenerateEnemies(8, maxDuck);
	}
	
	/******************************************************************************************/
	
	/*
	 *  Generates the enemies of a type that varies according to the passed index
	 */
	void  GenerateEnemies(int index, int maxCount){
		int i = 0;
		while (i < maxCount){
			// Each copy is reset, deactivated and parented under enemyPool before any placement
			// uses it.
			Enemy newEnemy = Instantiate(enemies[index]) as Enemy;
			newEnemy.Reset();
			newEnemy.gameObject.SetActive(false);
			enemyList.Add(newEnemy);
			newEnemy.transform.parent = enemyPool;
			i++;
		}
	}
	
	/******************************************************************************************/
	
	/*
	 *  Selects an enemy from the pool. If there is no available enemy it will find another enemy type.
	 */
	Enemy GetEnemyToAdd(){
		Enemy enemy = null;
		
		// Passing kEnemyNone as the excluded type lets any weighted type come out of the first
		// draw.
		Constants.EnemyType newEnemyType= GetEnemyTypeToAdd(Constants.EnemyType.kEnemyNone);
		bool canStop = true;
		// canStop being true keeps the loop going: it is cleared once a free enemy of the current
		// type is found, or when GetEnemyTypeToAdd gives up with kEnemyNone, in which case null is
		// returned.
		do{
			for(int i = 0 ; i < enemyList.Count; i++){
				if(enemyList[i].IsFree() && enemyList[i].Type == newEnemyType){
					enemy = enemyList[i];
					break;
				}
			}
			
			if(enemy != null){
				canStop = false;
			}else{
				// No free enemy of this type, so draw again excluding only the type just tried; an
				// earlier type can come back on a later pass.
				newEnemyType= GetEnemyTypeToAdd(newEnemyType);
				if(newEnemyType == Constants.EnemyType.kEnemyNone){
					enemy = null;
					canStop = false;
				}
			}
		}while(canStop);
		
		return enemy;
	}
	
	/******************************************************************************************/
	
	/*
	 *  Selects an enemy type according to probabilities.
	 */
	Constants.EnemyType  GetEnemyTypeToAdd(Constants.EnemyType oldType){
		Constants.EnemyType newEnemyType= Constants.EnemyType.kEnemyNone;
		
		float timeElapsed= 0.0f;
		// Redraws while the draw equals oldType, so the caller gets a different type or
		// kEnemyNone.
		do{
			// Random.Range with integers excludes the upper bound, so enemyChoice runs from 1 to
			// maxEnemies; values above 18 keep the croc default.
			int enemyChoice= Random.Range(0, maxEnemies)+1;
			newEnemyType= Constants.EnemyType.kEnemyCroc;

			// Earlier branches catch the shared bounds, so the bands are 1-6 rabbit, 7-8 chicken,
			// 9-10 doberman, 11-14 duck, 15-16 wolf, 17-18 bear; with maxEnemies 10, for example,
			// only rabbit, chicken and doberman can come out, rabbit with 6 in 10 odds.
			if(enemyChoice <= 6)
				newEnemyType= Constants.EnemyType.kEnemyRabbit;
			else if(enemyChoice <= 8 && enemyChoice >= 6)
				newEnemyType= Constants.EnemyType.kEnemyChicken;
			else if(enemyChoice <= 10 && enemyChoice >= 8)
				newEnemyType= Constants.EnemyType.kEnemyDoberman;
			else if(enemyChoice <= 14 && enemyChoice >= 10)
				newEnemyType= Constants.EnemyType.kEnemyDuck;
			else if(enemyChoice <= 16 && enemyChoice >= 14)
				newEnemyType= Constants.EnemyType.kEnemyWolf;
			else if(enemyChoice <= 18 && enemyChoice >= 16)
				newEnemyType= Constants.EnemyType.kEnemyBear;
			// Time.deltaTime is the same on every pass within one frame, so the cutoff is a pass
			// count: at 0.02 seconds per frame it gives up with kEnemyNone after about 13 draws
			// that all repeat oldType, and a single frame longer than 0.24 seconds makes even the
			// first draw return kEnemyNone.
			timeElapsed += Time.deltaTime;
			float enemyThreshold= 0.24f;
			if(timeElapsed > enemyThreshold){
				newEnemyType= Constants.EnemyType.kEnemyNone;
				break;
			}
		}while(newEnemyType== oldType);

		return newEnemyType;
	}
	
	/******************************************************************************************/
	
	/*
	 * Places a normal amount of enemies into the world.
	 */
	void  PlaceRegularEnemies(){
		PlaceEnemies(false);
	}
	
	/******************************************************************************************/
	
	/*
	 *  Places enemies around the player in 3 or 5 positions.
	 */
	void  PlaceEnemies(bool areInitialOnes, int maxEnemiesToPlace= -1){
		// Nothing is placed once the cap is reached.
		if(totalEnemies < maxEnemies){
			int maxCount= 0; // max count of enemies to be placed at once (3 or 5).
			int maxPossibleEnemyCount= (maxEnemies - totalEnemies);	// max total count of enemies that COULD be placed at once.
			// With more than five slots left and no explicit count, Random.Range(2, 5)+1 gives 3,
			// 4 or 5 enemies; with five or fewer left only one is placed whatever
			// maxEnemiesToPlace says. Example: maxEnemies 30 and totalEnemies 27 leave 3, so one
			// enemy is placed.
			if(maxEnemiesToPlace == -1 && maxPossibleEnemyCount > 5){
				maxCount= Random.Range(2, 5)+1;
			}else if(maxPossibleEnemyCount <= 5){
				maxCount= 1;
			}else{
				maxCount= maxEnemiesToPlace;
			}
			Vector3[] addedDir= new Vector3[maxCount];
			Vector2[] addVectors= new Vector2[maxCount];
			int i = 0;
			// Slots 0 to 2 sit straight behind, left and right of the player at the GetAddValue
			// distance with no extra offset.
			addedDir[0]= Vector3.back; //back
			addVectors[0]= Vector2.zero;
			if(maxCount > 1){
				addedDir[1]= Vector3.left; //left
				addVectors[1]= Vector2.zero;
			}
			if(maxCount > 2){
				addedDir[2]= Vector3.right;  //right
				addVectors[2]= Vector2.zero;
			}
			// Slots 3 and 4 reuse right and left but add a random world-space x/z shift with z
			// negated, and slot 4 negates x as well.
			if(maxCount > 3){
				addedDir[3]= Vector3.right;
				Vector2 addVector= GetXAndZRandomAddValues(areInitialOnes);
				addVectors[3]= new Vector2(addVector.x , -addVector.y);
			}
			if(maxCount > 4){
				addedDir[4]= Vector3.left;
				Vector2 addVector= GetXAndZRandomAddValues(areInitialOnes);
				addVectors[4]= new Vector2(-addVector.x , -addVector.y);
			}
			i= 0;
			while(i < maxCount){
				// In battle games the list entry with the same index is passed straight in;
				// otherwise AddEnemy picks one through GetEnemyToAdd.
				if(Controller.GetGameType() == Constants.GameType.kGameTypeBattles)
					AddEnemy(addedDir[i], areInitialOnes, addVectors[i], enemyList[i]);
				else
					AddEnemy(addedDir[i], areInitialOnes, addVectors[i], null);
				i++;
			}
		}
	}
	
	/******************************************************************************************/
	
	float  GetAddValue(bool areInitialOnes){
		// Distance along the placement direction: placementDifference plus 10 to 29; the initial
		// batch subtracts another 10 to 29, so placementDifference 40 with draws 25 and 12 gives
		// 53.
		float rand = placementDifference;
		rand += Random.Range(10, 30);
		
		if(areInitialOnes){
			rand -= Random.Range(10, 30);
		}
		return rand;
	}
	
	/******************************************************************************************/
	
	Vector2  GetXAndZRandomAddValues(bool areInitialOnes){
		// Each axis gets 30 to 69; for the initial batch 30 to 49 is subtracted, leaving -19 to
		// 39.
		int randomX = Random.Range(30, 70);
		int randomZ = Random.Range(30, 70);
		
		if(areInitialOnes){
			randomX -= Random.Range(30, 50);
			randomZ -= Random.Range(30, 50);
		}
		return new Vector2(randomX,randomZ);
	}
	
	/******************************************************************************************/
	
	/*
	 *  Places a single enemy according to the direction that the enemy has to be placed.
	 */
	void  AddEnemy(Vector3 dir, bool areInitialOnes, Vector2 addVector, Enemy enemy){
		// A null enemy means take one from the pool; if none of a usable type is free, nothing is
		// placed and totalEnemies is unchanged.
		if(enemy == null)
			enemy = GetEnemyToAdd(); 
		if(enemy != null){
			float randomAddValue = GetAddValue(areInitialOnes);
			// dir is in the player's local space, so Vector3.back scaled by 53 lands 53 units
			// behind the player whichever way it faces; the x/z offset is then added in world
			// space.
			Vector3 target = GameController.SharedController().player.transform.TransformPoint( dir*randomAddValue );
			target.x += addVector.x;
			target.z += addVector.y;
			// Height is fixed at 200 regardless of the ground.
			target.y = 200;
			
			enemy.transform.position = target;
			enemy.gameObject.SetActive(true);
			// Counted here so ReduceEnemies can balance it when the enemy is handed back.
			totalEnemies++;
			enemy.Init();
		}
	}
	
	/******************************************************************************************/
	
	/*
	 *  Places a single enemy according to the direction that the enemy has to be placed.
	 */
	void  AddColliderDefinedEnemy(Vector3 dir, Enemy enemy){
		if(enemy == null)
			enemy = GetEnemyToAdd();
		if(enemy != null){
			// Fixed 30 units from the player instead of the random GetAddValue distance.
			Vector3 target = GameController.SharedController().player.transform.TransformPoint( dir*30 );
			target.y = 200;
			
			enemy.transform.position = target;
			enemy.gameObject.SetActive(true);
			totalEnemies++;
			enemy.Init();
		}
	}
	
	/******************************************************************************************/
	
	/*
	 *  Places a special enemy group if conditions are satisfied.
	 */
	void  AddSpecialEnemy(Constants.ExtraType extra , int extraCount , Constants.EnemyType parentType){
		int special = 0;
		Enemy groupExtra = null; // type bird, type extra
		bool addFourth = false;
		
		// Range 0 to 14 always matches one branch: a row behind the player, a column to its left
		// or one to its right.
		int randomPos= Random.Range(0, 15);
		Vector3 pos1 = Vector3.zero;// bird
		Vector3 pos2 = Vector3.zero;// normal
		Vector3 pos3 = Vector3.zero;// extra
		Vector3 pos4 = Vector3.zero;// extra4

		// Small multiplier because the positions are scaled by randomAddValue below; at a distance
		// of 80 the 0.04 spacing becomes 3.2 units between members of the group.
		float spacingVal= 0.04f;
		
		if (randomPos < 5) {
			pos1 = new Vector3(-spacingVal, 0f, -1f);
			pos2 = new Vector3(0f, 0f, -1f);
			pos3 = new Vector3(spacingVal, 0f, -1f);
			pos4 = new Vector3(spacingVal*1.5f, 0f, -1f);
		} else if (randomPos < 10) {
			pos1 = new Vector3(-1f, 0f, -spacingVal);
			pos2 = new Vector3(-1f, 0f, 0f);
			pos3 = new Vector3(-1f, 0f, spacingVal);
			pos4 = new Vector3(-1f, 0f, spacingVal*1.5f);
		} else if (randomPos < 15) {
			pos1 = new Vector3(1f, 0f, -spacingVal);
			pos2 = new Vector3(1f, 0f, 0f);
			pos3 = new Vector3(1f, 0f, spacingVal);
			pos4 = new Vector3(1f, 0f, spacingVal*1.5f);
		}
		
		// placementDifference plus 40 to 59, since the regular, non-initial range is used and 30
		// is added.
		float randomAddValue = GetAddValue(false);

		randomAddValue += 30;
		Vector2 addValue1 = GetXAndZRandomAddValues(false);
		
		Vector3 target1 = GameController.SharedController().player.transform.TransformPoint( pos1 * randomAddValue	);
		Vector3 target2 = GameController.SharedController().player.transform.TransformPoint( pos2 * randomAddValue	);
		Vector3 target3 = GameController.SharedController().player.transform.TransformPoint( pos3 * randomAddValue	);
		Vector3 target4 = GameController.SharedController().player.transform.TransformPoint( pos4 * randomAddValue	);
		
		// All four points share one random world x/z shift so the group keeps its shape.
		target1.x += addValue1.x;
		target1.z += addValue1.y;
		target2.x += addValue1.x;
		target2.z += addValue1.y;
		target3.x += addValue1.x;
		target3.z += addValue1.y;
		target4.x += addValue1.x;
		target4.z += addValue1.y;
		
		// special stays 0, so these members come from the first prefab in enemies, the bat slot in
		// GenerateAllEnemies order.
		AddSpecialEnemy(enemies[special] , target1);
		AddSpecialEnemy(groupExtra , target2);
		AddSpecialEnemy(enemies[special] , target3);
		if(addFourth){
			AddSpecialEnemy(enemies[special] , target4);
		}
	}
	
	
	/******************************************************************************************/
	
	void  AddSpecialEnemy(Enemy prefab , Vector3 pos){
		// Unlike pooled enemies, these are new instances added to enemyList and activated at once
		// without raising totalEnemies.
		Enemy enemy = Instantiate(prefab) as Enemy;
		enemy.Reset();
		enemy.transform.position = pos;
		enemy.gameObject.SetActive(true);
		enemyList.Add(enemy);
		enemy.transform.parent = enemyPool;
		enemy.Init();
	}
	
	/******************************************************************************************/
	
	/*
	 *  Method to be called from game controller to start the generation of enemies.
	 */
	public void  Init(Constants.ExtraType extra , int extraCount , Constants.EnemyType parentType){
		// transform.root has no parent, so this moves the pool to the top level of the scene
		// hierarchy, detached from the generator.
		enemyPool.transform.parent = transform.root.parent;
		
		// Bat, horse and croc counts are left out of the cap, although their instances are still
		// pooled.
		maxEnemies = maxDoberman + maxWolf + maxRabbit + maxChicken + maxDuck + maxBear;	// bat excluded
		totalEnemies = 0;
		enemyList = new List<Enemy>();
		
		// Battle games skip pooling and timed placement here.
		if(Controller.GetGameType() != Constants.GameType.kGameTypeBattles){
			GenerateAllEnemies();
			
			PlaceEnemies(true);
			// Invoked by method name, so renaming PlaceRegularEnemies stops it without a compile
			// error; first call after 10 seconds, then every 10.
			InvokeRepeating("PlaceRegularEnemies" , 10f , 10f);
		}
	}
	

	/*
	 *  Returns an enemy to supply
	 */
	public void  ReduceEnemies(Enemy enemy){
		// Decrements for every enemy handed back, pooled or not.
		totalEnemies --;
		
		// Pooled enemies are reset and stay in enemyList for reuse; enemies with an extra type are
		// removed and destroyed, only while the list still holds them, so a second call does not
		// destroy twice.
		if(enemy.extra == Constants.ExtraType.kExtraTypeNone){
			enemy.Reset();
		}else{
			if(enemyList.Contains(enemy)){
				enemyList.Remove(enemy);
				Destroy(enemy.gameObject);
			}
		}
	}
	
	/******************************************************************************************/
	
	/*
	 *  Stops to generate any enemies.
	 */
	public void  StopGeneration(){
		// CancelInvoke without arguments stops every Invoke on this component, not only
		// PlaceRegularEnemies.
		CancelInvoke();
	}
	

	
	/******************************************************************************************/
	
	public void  PlaceCroc(){
		 Enemy tempEnemy = null;
			for(int i = 0 ; i < enemyList.Count; i++){
				// Inactive crocs count as available here, instead of the IsFree check used by
				// GetEnemyToAdd.
				if(enemyList[i].Type == Constants.EnemyType.kEnemyCroc && !enemyList[i].gameObject.activeSelf){
					tempEnemy = enemyList[i];
					break;
				}
			}
		
		if(tempEnemy != null){
			
			Vector3 point= Vector3.back;
			// 0-4 gives left, 5-9 right, 10-14 keeps back.
			int randomPos= Random.Range(0, 15);
			if(randomPos < 5)
				point= Vector3.left;
			else if(randomPos < 10)
				point= Vector3.right;
			AddColliderDefinedEnemy(point, tempEnemy);
			print("place croc");
		}else{
			print("cannot place croc");
		}
		
		// Debug.Break pauses the editor after every call, whether or not a croc was placed.
		Debug.Break();
	}
}
