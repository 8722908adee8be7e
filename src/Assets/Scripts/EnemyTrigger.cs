using UnityEngine;

/*
 *  Controls a collider that can populate the enemies when player touches it.
 */
public class EnemyTrigger : MonoBehaviour {
	public EnemyCreatorPlace creatorPlace;
	public Constants.EnemyTriggerType type;
	
	// Use this for initialization
	void  Start(){
		
	}
	

	
	/******************************************************************************************/
	
	void  OnTriggerEnter(Collider other){
		if(other.gameObject.CompareTag("Player")){
			if(type == Constants.EnemyTriggerType.kEnemyTriggerNormal)
				creatorPlace.ProvokeSmallEnemies();
			else
				creatorPlace.ProvokeBigEnemy();
			
			// Fires only once, since the SphereCollider this object needs is then disabled.
			GetComponent<SphereCollider>().enabled = false;
		}
	}
}
