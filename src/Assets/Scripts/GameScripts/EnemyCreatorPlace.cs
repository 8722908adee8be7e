/*
 * Provokes placed enemies on request, the small ones as a group and the big one alone, after
 * making their rigidbodies non-kinematic.
 */
using UnityEngine;

public class EnemyCreatorPlace: MonoBehaviour
{
	public Enemy[] 	smallEnemies;
	public Enemy	bigEnemy;

	// Use this for initialization
	void Start ()
	{
	
	}

	public void ProvokeSmallEnemies()
	{
		for (int i = 0; i < smallEnemies.Length; i++)
		{
			// Needed so DoPhysics velocities move them.
			smallEnemies[i].rigidbody.isKinematic = false;
			smallEnemies[i].Provoked();
		}
	}

	public void ProvokeBigEnemy() {
		bigEnemy.rigidbody.isKinematic = false;
		bigEnemy.Provoked();
	}
}
