/*
 * Checks the edge cases the gameplay rests on: running out of crocs, mates and enemies past the
 * terrain, health clamping at death, the help call's answers, unlocking by touch, and Controller's
 * saved sums.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/*** The rules, branches and error paths that the gameplay rests on ***/
public class RuleTests : GameTest
{
	[Fact]
	public void CrocIsPlacedOnlyWhileAFreeOneIsLeft()
	{
		GameController game = Level();
		// Three calls place only two crocs; the third finds no free one left.
		for (int i = 0; i < 3; i++)
			game.enemyGenerator.PlaceCroc();
		Assert.Equal(2, Pool().Count(e => e.Type == Constants.EnemyType.kEnemyCroc && e.gameObject.activeSelf));
	}

	[Fact]
	public void MatesAreNotProvokedAndAnEnemyPastTheTerrainDies()
	{
		Level();
		Enemy mate = Put(Constants.EnemyType.kEnemyDuck, new Vector3(-6, 0, 0));
		mate.extra = Constants.ExtraType.kExtraMate;
		Enemy wolf = Put(Constants.EnemyType.kEnemyWolf, new Vector3(150, 0, 0));
		// Moved to x 201, the wolf is past the terrain and dies, while the mate 6 units away is
		// never provoked.
		wolf.transform.position = new Vector3(201, 0, 0);
		Engine.Run(2.1f);
		Assert.Equal(Constants.EnemyState.kEnemyIdle, mate.State);
		Assert.Equal(Constants.EnemyState.kEnemyDead, wolf.State);
	}

	[Fact]
	public void PlayerHealthStopsAtZeroWhereThePlayerDiesAndTheFamilyIsSentBack()
	{
		Controller.UnlockFamilyMember(1);
		GameController game = Level();
		FamilyMember member = game.player.familyMembers[0];
		Put(Constants.EnemyType.kEnemyRabbit, new Vector3(8, 0, 0));
		Assert.Equal(Constants.HelpState.kHelpOn, game.player.CallFamilyMembers());
		Engine.Run(0.5f);

		// The first 60 leaves 40 and the player alive; the second would reach -20 but is clamped
		// to 0, killing the player.
		game.ApplyPlayerDamage(60);
		Assert.Equal(40, game.playerHealth);
		Assert.True(game.CanInteract);
		game.ApplyPlayerDamage(60);
		Assert.Equal(0, game.playerHealth);
		Assert.Equal(Constants.PlayerState.kPlayerDead, game.player.State);
		Assert.Equal(Constants.HelpState.kHelpNoEnemy, game.player.CallFamilyMembers());

		Engine.Run(1.1f);
		// After death, the sent-back member stands still: its position is unchanged a second
		// later.
		Vector3 stopped = member.transform.position;
		Engine.Run(1f);
		Assert.Equal(stopped.ToString(), member.transform.position.ToString());
	}

	[Fact]
	public void HelpAnswersNoEnemyWithoutOneAndNoFamilyWhileAllAreLocked()
	{
		GameController game = Level();
		// Without an enemy the answer is kHelpNoEnemy, even with every member locked; with one, it
		// is kHelpNoFamily.
		Assert.Equal(Constants.HelpState.kHelpNoEnemy, game.player.CallFamilyMembers());
		Put(Constants.EnemyType.kEnemyRabbit, new Vector3(5, 0, 0));
		Assert.Equal(Constants.HelpState.kHelpNoFamily, game.player.CallFamilyMembers());
	}

	[Fact]
	public void OnlyALockedMemberIsUnlockedByATouch()
	{
		Controller.UnlockFamilyMember(2);
		GameController game = Level();
		FamilyMember unlocked = game.player.familyMembers[1], locked = game.player.familyMembers[2];
		// Touching the already unlocked member plays no speech; touching the locked one speaks and
		// unlocks member number 3.
		game.player.transform.position = unlocked.transform.position + new Vector3(0, 0, -1);
		Engine.Frame();
		Assert.False(unlocked.speakSource.isPlaying);

		game.player.transform.position = locked.transform.position + new Vector3(0, 0, -1);
		Engine.Frame();
		Assert.True(locked.speakSource.isPlaying);
		Assert.True(Controller.IsFamilyMemberUnlocked(3));
	}

	[Fact]
	public void ControllerAddsToTheSavedTotals()
	{
		// Kills2 sums 1 plus 3 to 4, Kills1 stays 0, and currency sums 60 plus 40 to 100.
		Controller.UpdateKills(2, 1);
		Controller.UpdateKills(2, 3);
		Controller.UpdateCurrency(60);
		Controller.UpdateCurrency(40);
		Assert.Equal(4, KTPlayerPrefs.GetInt("Kills2"));
		Assert.Equal(0, KTPlayerPrefs.GetInt("Kills1"));
		Assert.Equal(100, KTPlayerPrefs.GetInt("Currency"));
	}
}
