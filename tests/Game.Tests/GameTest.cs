using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/*** Each test starts from a cleared scene and cleared saved values ***/
public abstract class GameTest
{
	protected GameTest()
	{
		Engine.Clear();
		KTPlayerPrefs.Reset();
		Controller.SetGameType(Constants.GameType.kGameTypeNormal);
		// A fixed seed keeps enemy placement and the first attack type the same in every run.
		Random.seed = 2;
	}

	protected static GameController Level()
	{
		GameController game = Scenes.BuildLevel();
		Scenes.PlayIntro(game);
		return game;
	}

	protected static Enemy[] Pool()
	{
		return GameObject.Find("EnemyPool").transform.Cast<Transform>().Select(t => t.GetComponent<Enemy>()).ToArray();
	}

	/*** a placed enemy of the type, moved to the given point ***/
	protected static Enemy Put(Constants.EnemyType type, Vector3 position)
	{
		// An idle placed enemy may be taken too; with neither free nor idle of the type, First
		// throws.
		Enemy enemy = Pool().First(e => e.Type == type && (e.IsFree() || e.State == Constants.EnemyState.kEnemyIdle));
		enemy.transform.position = position + Vector3.up * 200;
		enemy.gameObject.SetActive(true);
		enemy.Init();
		return enemy;
	}
}
