/*
 * Drives built levels through the engine clock and checks what players see and what is saved. The
 * base class clears the scene and saved values and fixes the random seed before each test, so
 * placements repeat between runs. Most tests play the intro, then move objects, call player
 * actions and step frames before asserting on states, health bars and KTPlayerPrefs totals.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/*** One test for each thing the game does, through the scene as the game joins it ***/
public class GameplayTests : GameTest
{
	[Fact]
	public void LevelStartShowsUnlockedFamilyAndPlacesEnemiesWhenTheIntroEnds()
	{
		// Only member number 2 is unlocked, so of the four slots only index 1 is active.
		Controller.UnlockFamilyMember(2);
		GameController game = Scenes.BuildLevel();
		Engine.Run(1f);
		Assert.Equal(new[] { false, true, false, false }, game.familyPanel.familyMembers.Select(i => i.activeSelf));
		Assert.Equal(Vector3.zero, game.player.familyMembers[1].transform.position - game.player.familyMembers[1].homeTransform.position);
		// Before the intro ends, no cloned pool exists and the pool is empty.
		Assert.Null(GameObject.Find("EnemyPool(Clone)"));
		Assert.Empty(GameObject.Find("EnemyPool").transform.Cast<Transform>());

		// Ending the camera rotation fills the pool with 22 enemies and activates three to five,
		// each settled on the ground.
		game.player.CameraRotationComplete();
		Assert.Equal(22, Pool().Length);
		Enemy[] placed = Pool().Where(e => e.gameObject.activeSelf).ToArray();
		Assert.InRange(placed.Length, 3, 5);
		Assert.All(placed, e => Assert.Equal(0f, e.transform.position.y, 3));
		Engine.Run(10f);
		// Ten seconds later, more enemies are taken than were placed at first.
		Assert.True(Pool().Count(e => !e.IsFree()) > placed.Length);
	}

	[Fact]
	public void JoystickWalksRunsTurnsAndStopsThePlayerWithinTheLimits()
	{
		Controller.SetGameType(Constants.GameType.kGameTypeBattles);
		GameController game = Scenes.BuildLevel();
		KTPlayer player = game.player;
		Engine.Frame();
		// Before the intro is played, movement input leaves the player idle at the origin.
		player.Move(new Vector2(0, 1), Constants.PlayerState.kPlayerRunning);
		Engine.Run(0.5f);
		Assert.Equal(Constants.PlayerState.kPlayerIdle, player.State);
		Assert.Equal(Vector3.zero, player.transform.position);

		Scenes.PlayIntro(game);
		player.Move(new Vector2(0, 0.3f), Constants.PlayerState.kPlayerWalking);
		Engine.Run(1f);
		Assert.Equal(Constants.PlayerState.kPlayerWalking, player.State);
		float walked = player.transform.position.z;
		Assert.InRange(walked, 2f, 3.5f);
		// A diagonal input points at 45 degrees, yet after a second the heading is only 8 to 10
		// degrees round.
		player.Move(new Vector2(1, 1), Constants.PlayerState.kPlayerRunning);
		Engine.Run(1f);
		Assert.Equal(Constants.PlayerState.kPlayerRunning, player.State);
		Assert.InRange(player.transform.position.z - walked, 7f, 10f);
		Assert.InRange(player.transform.eulerAngles.y, 8f, 10f);

		player.Move(Vector2.zero, Constants.PlayerState.kPlayerIdle);
		Engine.Run(1f);
		Assert.Equal(Constants.PlayerState.kPlayerIdle, player.State);
		Assert.InRange(player.rigidbody.velocity.magnitude, 0f, 0.01f);

		// Past the terrain limits, the player is pulled back to 190 on x and z in one frame;
		// comparing printed vectors lets tiny float errors through.
		player.transform.position = new Vector3(250, 0, -250);
		Engine.Frame();
		Assert.Equal(new Vector3(190, 0, -190).ToString(), player.transform.position.ToString());

		// running in the air past half a second, facing across z, the player keeps falling
		player.transform.eulerAngles = new Vector3(0, 270, 0);
		player.transform.position += Vector3.up * 5;
		player.Move(new Vector2(0, 1), Constants.PlayerState.kPlayerRunning);
		Engine.Run(0.6f);
		player.rigidbody.velocity += Vector3.down * 3;
		Engine.Run(0.5f);
		Assert.InRange(player.transform.position.y, 0f, 4f);
	}

	[Fact]
	public void AttackHurtsEnemiesInReachAndAKillIsCountedAndSaved()
	{
		GameController game = Level();
		KTPlayer player = game.player;
		Enemy rabbit = Put(Constants.EnemyType.kEnemyRabbit, new Vector3(3, 0, 3));
		Enemy far = Put(Constants.EnemyType.kEnemyChicken, new Vector3(0, 0, -15));
		// The first attack's animation depends on the attack type read here, and the second must
		// play the other one, matching Controller's flip between 0 and 1.
		int firstType = Controller.GetPlayerAttackType();

		player.Attack();
		Assert.True(player.model.animation.IsPlaying(firstType == 1 ? "attack1" : "attack2"));
		// The rabbit 3 units away drops to 30 with a red bar; the chicken 15 units away is out of
		// reach and keeps 80.
		Assert.Equal(30, rabbit.energyBar.valueCurrent);
		Assert.Equal(Color.red, rabbit.energyBar.GetComponent<EnergyBarToolkit.FilledRenderer3D>().textureBarColor);
		Assert.Equal(80, far.energyBar.valueCurrent);

		Engine.Run(0.55f);
		Assert.Equal(Constants.PlayerState.kPlayerIdle, player.State);
		player.Attack();
		Assert.True(player.model.animation.IsPlaying(firstType == 1 ? "attack2" : "attack1"));
		Assert.Equal(Constants.EnemyState.kEnemyDead, rabbit.State);
		// The kill adds the rabbit's reward of 60 both to saved currency and to level earnings,
		// and counts one kill in both places.
		Assert.Equal(60, KTPlayerPrefs.GetInt("Currency"));
		Assert.Equal(1, KTPlayerPrefs.GetInt("Kills6"));
		Assert.Equal(60, game.LevelEarnings);
		Assert.Equal(1, game.LevelKills);

		// Two attacks a second apart kill the bear boss, which sets only the BearBoss flag.
		Enemy bear = GameObject.Find("BigBEAR").GetComponent<Enemy>();
		player.transform.position = bear.transform.position + new Vector3(0, 0, -3);
		Engine.Run(1f);
		player.Attack();
		Engine.Run(1f);
		player.Attack();
		Assert.Equal(Constants.EnemyState.kEnemyDead, bear.State);
		Assert.Equal(1, KTPlayerPrefs.GetInt("BearBoss"));
		Assert.Equal(0, KTPlayerPrefs.GetInt("CrocBoss"));
	}

	[Fact]
	public void EnemiesNearThePlayerAreProvokedAndAttackersBiteUntilThePlayerDies()
	{
		GameController game = Level();
		KTPlayer player = game.player;
		Enemy wolf = Put(Constants.EnemyType.kEnemyWolf, new Vector3(0, 0, 18));
		Enemy rabbit = Put(Constants.EnemyType.kEnemyRabbit, new Vector3(-15, 0, 0));
		Engine.Frame();
		Assert.Equal(Constants.EnemyState.kEnemyRunning, wolf.State);
		Assert.Equal(Constants.EnemyState.kEnemyRunning, rabbit.State);

		Engine.Run(3f);
		Assert.Equal(Constants.EnemyState.kEnemyAttacking, wolf.State);
		Assert.InRange(game.playerHealth, 1, 99);

		rabbit.transform.position = new Vector3(-150, 0, 0);
		Engine.Run(5f);
		Assert.Equal(Constants.EnemyState.kEnemyIdle, rabbit.State);

		// Health stops at exactly 0, which kills the player and turns CanInteract false, since it
		// needs health above 0.
		Engine.Run(30f);
		Assert.Equal(0, game.playerHealth);
		Assert.Equal(Constants.PlayerState.kPlayerDead, player.State);
		Assert.False(game.CanInteract);
		// Death at zero health calls StopGeneration, so no further enemy leaves the pool.
		int placed = Pool().Count(e => !e.IsFree());
		Engine.Run(11f);
		Assert.Equal(placed, Pool().Count(e => !e.IsFree()));

		// A flying bat lifted 5 units and killed must land within 0.3 seconds.
		Enemy bat = Put(Constants.EnemyType.kEnemyBat, new Vector3(-60, 0, 0));
		bat.canFly = true;
		Engine.Frame();
		bat.transform.position += Vector3.up * 5;
		Engine.Frame();
		bat.ApplyDamage(100);
		Engine.Run(0.3f);
		Assert.InRange(bat.transform.position.y, 0f, 4f);
	}

	[Fact]
	public void DeadEnemyOutOfSightGoesBackToThePoolAndOneOffTheTerrainDiesAtOnce()
	{
		GameController game = Level();
		Enemy rabbit = Put(Constants.EnemyType.kEnemyRabbit, new Vector3(3, 0, 3));
		game.player.Attack();
		Engine.Run(0.55f);
		game.player.Attack();
		Assert.Equal(Constants.EnemyState.kEnemyDead, rabbit.State);
		Engine.Run(0.5f);
		Assert.True(rabbit.IsFree());
		Assert.False(rabbit.gameObject.activeSelf);

		// A duck put beyond the terrain is turned back by Init at once: it stays free and
		// inactive.
		Enemy duck = Pool().First(e => e.IsFree() && e.Type == Constants.EnemyType.kEnemyDuck);
		duck.transform.position = new Vector3(300, 200, 0);
		duck.gameObject.SetActive(true);
		duck.Init();
		Assert.True(duck.IsFree());
		Assert.False(duck.gameObject.activeSelf);

		// As a mate, the same duck is destroyed on the next frame instead; a destroyed Unity
		// object tests false.
		duck.extra = Constants.ExtraType.kExtraMate;
		duck.gameObject.SetActive(true);
		duck.Init();
		Engine.Frame();
		Assert.False(duck.gameObject);
	}

	[Fact]
	public void TouchedFamilyMemberIsUnlockedGoesHomeAndHelpsAgainstTheNearestEnemy()
	{
		GameController game = Level();
		KTPlayer player = game.player;
		FamilyMember member = player.familyMembers[0];
		// Walking north for two seconds reaches member number 1, in slot 0, and the touch unlocks
		// it.
		player.Move(new Vector2(0, 0.3f), Constants.PlayerState.kPlayerWalking);
		Engine.Run(2f);
		player.Move(Vector2.zero, Constants.PlayerState.kPlayerIdle);
		Assert.True(Controller.IsFamilyMemberUnlocked(1));
		Assert.True(member.CanHelp);
		Put(Constants.EnemyType.kEnemyWolf, member.transform.position + (member.homeTransform.position - member.transform.position).normalized * 4).ApplyDamage(100);
		Engine.Run(8f);
		Assert.InRange(Vector3.Distance(member.transform.position, member.homeTransform.position), 0f, 2f);

		// With an enemy near and a member unlocked, the call answers kHelpOn and the member's kill
		// is saved under Kills4.
		Put(Constants.EnemyType.kEnemyDoberman, player.transform.position + new Vector3(8, 0, 0));
		Assert.Equal(Constants.HelpState.kHelpOn, player.CallFamilyMembers());
		Assert.True(member.IsHelping);
		Engine.Run(5f);
		Assert.Equal(1, KTPlayerPrefs.GetInt("Kills4"));

		Put(Constants.EnemyType.kEnemyRabbit, player.transform.position + new Vector3(-8, 0, 0));
		Assert.Equal(Constants.HelpState.kHelpOn, player.CallFamilyMembers());
		Engine.Run(0.5f);
		member.ReturnBack();
		Assert.False(member.IsHelping);
		Engine.Run(10f);
		Assert.InRange(Vector3.Distance(member.transform.position, member.homeTransform.position), 0f, 2f);

		// called back while it fights
		Enemy doberman = Put(Constants.EnemyType.kEnemyDoberman, player.transform.position + new Vector3(8, 0, 0));
		Assert.Equal(Constants.HelpState.kHelpOn, player.CallFamilyMembers());
		// Frames are stepped, at most 250, until the doberman's bar first leaves 80, so the recall
		// comes while it is hurt but alive.
		for (int i = 0; i < 250 && doberman.energyBar.valueCurrent == 80; i++)
			Engine.Frame();
		Assert.InRange(doberman.energyBar.valueCurrent, 1, 79);
		member.ReturnBack();
		Engine.Run(10f);
		Assert.InRange(Vector3.Distance(member.transform.position, member.homeTransform.position), 0f, 2f);
	}

	[Fact]
	public void InBattlesNothingIsPlacedAndEachTriggerProvokesItsEnemiesOnce()
	{
		Controller.SetGameType(Constants.GameType.kGameTypeBattles);
		GameController game = Level();
		Assert.Empty(Pool());
		EnemyCreatorPlace place = GameObject.Find("BattlePlace").GetComponent<EnemyCreatorPlace>();

		// At x 30 the trigger provokes the small enemies but not the big one, then disables its
		// collider so it fires once.
		game.player.transform.position = new Vector3(30, 0, 0);
		Engine.Frame();
		Assert.All(place.smallEnemies, e => Assert.Equal(Constants.EnemyState.kEnemyRunning, e.State));
		Assert.Equal(Constants.EnemyState.kEnemyIdle, place.bigEnemy.State);
		Assert.False(GameObject.Find("EnemyTriggerkEnemyTriggerNormal").GetComponent<SphereCollider>().enabled);

		game.player.transform.position = new Vector3(50, 0, 0);
		Engine.Frame();
		Assert.Equal(Constants.EnemyState.kEnemyRunning, place.bigEnemy.State);
		Assert.False(place.bigEnemy.rigidbody.isKinematic);
	}

	[Fact]
	public void EnteringTheCrocAreaPlacesAFreeCrocBesideThePlayer()
	{
		GameController game = Level();
		game.player.transform.position = new Vector3(0, 0, 40);
		Engine.Frame();
		Enemy croc = Pool().Single(e => e.Type == Constants.EnemyType.kEnemyCroc && e.gameObject.activeSelf);
		// The croc is placed 30 units from the player, to the nearest whole unit.
		Assert.Equal(30f, Vector3.Distance(croc.transform.position, game.player.transform.position), 0);
		Engine.Run(100f);
		Assert.Equal(18, Pool().Count(e => !e.IsFree()));
	}

	[Fact]
	public void LevelButtonShowsNumberLockAndEarnedStars()
	{
		LevelButton[] buttons = Scenes.BuildMap();
		// Two stars of three show two Star sprites and one background; a locked level shows its
		// lock and no stars.
		buttons[0].Init(1, true, 2);
		buttons[1].Init(2, false, 0);
		Assert.Equal("1", buttons[0].numberLabel.text);
		Assert.False(buttons[0].lockSprite.gameObject.activeSelf);
		Assert.Equal(new[] { "Star", "Star", "Star_Background" }, buttons[0].starSprites.Select(s => s.spriteName));
		Assert.True(buttons[1].lockSprite.gameObject.activeSelf);
		Assert.All(buttons[1].starSprites, s => Assert.False(s.gameObject.activeSelf));
	}

	[Fact]
	public void EachLoadOfTheLiveSceneShowsTheNextCombinationWrappingRound()
	{
		// Each load shows one combination and advances the saved counter modulo the count, so the
		// fourth load wraps back to the first.
		string[] shown = Enumerable.Range(0, 4).Select(i =>
		{
			LiveSceneHandler handler = Scenes.BuildLive();
			Engine.Frame();
			Object.Destroy(handler.gameObject);
			Engine.Frame();
			return handler.liveCombinations.Single(c => c.activeSelf).name;
		}).ToArray();
		Assert.Equal(new[] { "Combination1", "Combination2", "Combination3", "Combination1" }, shown);
	}

	[Fact]
	public void SliderCountsDownAndFiresEmptyOnce()
	{
		KTSlider slider = new GameObject("Timer").AddComponent<KTSlider>();
		UISlider bar = slider.gameObject.AddComponent<UISlider>();
		int empty = 0;
		slider.SliderEmpty += () => empty++;
		// After 25 updates, a one-second timer is half gone, a fiftieth each; 40 more run past
		// empty, yet SliderEmpty fires once.
		slider.Init(1f);
		for (int i = 0; i < 25; i++)
			slider.UpdateSlider();
		Assert.Equal(0.5f, bar.value, 3);
		for (int i = 0; i < 40; i++)
			slider.UpdateSlider();
		Assert.Equal(1, empty);

		// SetValue(1, 4) shows 0.25; after UpdateSliderValue(5f), a 2-second timer empties on one
		// update, firing again.
		slider.SetValue(1, 4);
		Assert.Equal(0.25f, bar.value);
		slider.Init(2f);
		slider.UpdateSliderValue(5f);
		slider.UpdateSlider();
		Assert.Equal(2, empty);
		Assert.True(bar.value < 0 && bar.value > -0.02f);
	}

	[Fact]
	public void SavedValuesComeBackHiddenAndResetClearsThem()
	{
		KTPlayerPrefs.SetInt("Currency", 250);
		KTPlayerPrefs.SetString("Name", "Ada");
		Assert.Equal(250, KTPlayerPrefs.GetInt("Currency"));
		Assert.Equal("Ada", KTPlayerPrefs.GetString("Name"));
		// Plain PlayerPrefs finds nothing under the key KTPlayerPrefs wrote, and an unknown key
		// reads 0.
		Assert.Equal("", PlayerPrefs.GetString("Currency"));
		Assert.Equal(0, KTPlayerPrefs.GetInt("Missing"));
		KTPlayerPrefs.Reset();
		Assert.Equal(0, KTPlayerPrefs.GetInt("Currency"));
		Assert.Equal("", KTPlayerPrefs.GetString("Name"));
	}
}
