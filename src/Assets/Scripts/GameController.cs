using UnityEngine;

/*
 *  Runs the level: holds the player's health and the level's earnings, and joins the player, the family and the enemy generator.
 */
public class GameController : MonoBehaviour {

	// Public members
	
	//-----------------------------------------
	// GameObjects
	
	public KTPlayer player;
	public EnemyGenerator enemyGenerator;
	public FamilyPanel familyPanel;
	
	//-----------------------------------------
	// Floats
	
	public float maxTerrainXPos;
	public float maxTerrainZPos;
	
	//-----------------------------------------
	// Integers
	
	public int playerHealth = 100;
	
	// Private members
	
	private static GameController sharedController;
	private int levelEarnings;
	private int levelKills;
	
	/******************************************************************************************/
	
	public static GameController SharedController(){
		return sharedController;
	}
	
	void  Awake(){
		sharedController = this;
	}
	
	void  Start(){
		familyPanel.CheckForVisibleMembers();
		StartCoroutine(player.PlayStartingSound());
	}
	
	/******************************************************************************************/
	
	public bool CanInteract{
		get{
			return playerHealth > 0;
		}
	}
	
	/*
	 *  Lowers the player's health; at zero the player dies and no more enemies are placed.
	 */
	public void  ApplyPlayerDamage(int damage){
		if(playerHealth > 0){
			playerHealth -= damage;
			if(playerHealth <= 0){
				playerHealth = 0;
				player.Die();
				enemyGenerator.StopGeneration();
			}
		}
	}
	
	/******************************************************************************************/
	
	/*
	 *  Adds a kill and its reward to the level's data.
	 */
	public void  UpdateData(int reward, Constants.EnemyType type, Constants.ExtraType extra){
		levelEarnings += reward;
		levelKills++;
	}
	
	public int LevelEarnings{
		get{
			return levelEarnings;
		}
	}
	
	public int LevelKills{
		get{
			return levelKills;
		}
	}
	
	/******************************************************************************************/
	
	/*
	 *  The enemy's slot in the enemy generator, 0 to 8.
	 */
	public int  GetEnemyTypeNumber(Constants.EnemyType type){
		return (int)type - 1;
	}
	
	public string  GetEnemyTag(Constants.EnemyType type){
		return "Enemy";
	}
	
	public void  ReduceEnemies(Enemy enemy){
		enemyGenerator.ReduceEnemies(enemy);
	}
	
	/*
	 *  Called when the intro camera ends.
	 */
	public void  CallEnemyGenerator(){
		enemyGenerator.Init(Constants.ExtraType.kExtraTypeNone, 0, Constants.EnemyType.kEnemyNone);
	}
}
