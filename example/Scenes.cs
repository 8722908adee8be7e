/*** The scenes, built in code as the Unity scenes hold them: the level, the level map and the live scene ***/
using System.Linq;
using UnityEngine;
using EnergyBarToolkit;

public static class Scenes
{
	/// <summary>
	/// Enemies sit on layer 8, and the player's enemyLayer mask is 1 &lt;&lt; 8 = 256, so only they
	/// match it.
	/// </summary>
	public const int kEnemyLayer = 8;
	/// <summary>
	/// Layer 2 is Unity's built-in Ignore Raycast layer, used here for the croc area and the enemy
	/// triggers.
	/// </summary>
	public const int kIgnoreRaycastLayer = 2;

	#region Helpers

	static GameObject Make(string name, Transform parent, Vector3 position, string tag = "Untagged")
	{
		GameObject o = new GameObject(name) { tag = tag };
		o.transform.parent = parent;
		o.transform.position = position;
		return o;
	}

	/*** a box standing on its object's position ***/
	static BoxCollider Box(GameObject o, Vector3 size)
	{
		BoxCollider box = o.AddComponent<BoxCollider>();
		box.size = size;
		// The center is raised by half the height so the box's bottom sits at the object's
		// position: a size of (1, 2, 1) spans y 0 to 2.
		box.center = new Vector3(0, size.y / 2, 0);
		return box;
	}

	static GameObject Model(Transform parent)
	{
		GameObject model = Make("Model", parent, parent.position);
		model.AddComponent<Renderer>();
		return model;
	}

	/// <summary>
	/// Every clip gets the same length, 0.5 s for the player and family and 1 s for enemies. The
	/// object is returned so calls can nest, as in Clips(Model(...)).
	/// </summary>
	static GameObject Clips(GameObject o, float length, params string[] clips)
	{
		Animation animation = o.AddComponent<Animation>();
		foreach (string clip in clips)
			animation.AddClip(new AnimationClip { length = length }, clip);
		return o;
	}

	static AudioClip Clip() { return new AudioClip { length = 1f }; }

	/*** an animal that plays a death clip, or without one a die effect ***/
	static Enemy MakeEnemy(Transform parent, string name, Constants.EnemyType type, Vector3 position, float size, bool canAttack, bool deathClip)
	{
		GameObject o = Make(name, parent, position);
		o.layer = kEnemyLayer;
		o.AddComponent<Rigidbody>().drag = 5;
		// Along z the box is 1.5 times the size: a bear at 1.5 gets 1.5 × 1.5 × 2.25, and a bat at
		// 0.6 gets 0.6 × 0.6 × 0.9.
		Box(o, new Vector3(size, size, size * 1.5f));
		Enemy enemy = o.AddComponent<Enemy>();
		// deathAnimName below is death either way; only the clip list differs. The Doberman,
		// rabbit, chicken and duck get no death clip.
		Clips(o, 1f, deathClip ? new[] { "idle", "run", "attack", "death" } : new[] { "idle", "run", "attack" });
		Model(o.transform).AddComponent<EnemyRenderer>().parent = enemy;
		// The line-cast end is size + 1 ahead along world z, e.g. (0, 0, 2) for size 1 at the
		// origin.
		enemy.lineCastEnd = Make("LineCastEnd", o.transform, position + new Vector3(0, 0, size + 1)).transform;
		GameObject bar = Make("HealthBar", o.transform, position + Vector3.up * (size + 0.5f));
		enemy.energyBar = bar.AddComponent<EnergyBar>();
		bar.AddComponent<FilledRenderer3D>();
		enemy.dieEffect = Make("DieEffect", o.transform, position);
		enemy.dieEffect.SetActive(false);
		enemy.type = type;
		enemy.canAttack = canAttack;
		enemy.isSmall = size < 1;
		enemy.damageValue = 8;
		// Attackers get 300 and the others 400, so the horse, rabbit, chicken and duck are the
		// fast ones.
		enemy.speed = canAttack ? 300 : 400;
		enemy.runAnimSpeed = 1.5f;
		enemy.idleAnimName = new[] { "idle" };
		enemy.runningAnimName = "run";
		enemy.attackAnimName = "attack";
		enemy.deathAnimName = "death";
		return enemy;
	}

	static Enemy Battler(EnemyCreatorPlace place, string name, Constants.EnemyType type, Vector3 position, float size)
	{
		Enemy enemy = MakeEnemy(place.transform, name, type, position, size, true, true);
		enemy.isColliderTriggerEnemy = true;
		enemy.rigidbody.isKinematic = true;
		return enemy;
	}

	static void Trigger(EnemyCreatorPlace place, Constants.EnemyTriggerType type, Vector3 position)
	{
		// The name takes the enum member's name, e.g. EnemyTriggerkEnemyTriggerBig.
		GameObject o = Make("EnemyTrigger" + type, place.transform, position);
		o.layer = kIgnoreRaycastLayer;
		SphereCollider sphere = o.AddComponent<SphereCollider>();
		sphere.isTrigger = true;
		// With radius 5, the normal trigger at x 30 covers x 25 to 35 and the big one at x 50
		// covers 45 to 55.
		sphere.radius = 5;
		EnemyTrigger trigger = o.AddComponent<EnemyTrigger>();
		trigger.creatorPlace = place;
		trigger.type = type;
	}

	#endregion

	/*** the level: terrain, player, four family members, family panel, enemy generator, croc area and one battle place ***/
	public static GameController BuildLevel()
	{
		// The 400 × 400 × 10 box stands at y -10, so it spans y -10 to 0 and its top is the ground
		// at y 0.
		Box(Make("Terrain", null, new Vector3(0, -10, 0), "Terrain"), new Vector3(400, 10, 400));

		GameController game = Make("GameController", null, Vector3.zero).AddComponent<GameController>();
		game.maxTerrainXPos = 200;
		game.maxTerrainZPos = 200;

		GameObject p = Make("Player", null, Vector3.zero, "Player");
		p.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
		Box(p, new Vector3(1, 2, 1));
		KTPlayer player = game.player = p.AddComponent<KTPlayer>();
		player.model = Clips(Model(p.transform), 0.5f, "idle", "walk", "run", "attack1", "attack2", "damage", "death");
		// The limits of ±190 sit 10 units inside the 200 set for maxTerrainXPos and
		// maxTerrainZPos.
		player.xUpLimit = player.zUpLimit = 190;
		player.xDownLimit = player.zDownLimit = -190;
		player.sphereRadius = 20;
		player.enemyLayer.value = 1 << kEnemyLayer;
		player.startingClip = Clip();
		player.attackingClip = Clip();
		player.runningClip = Clip();
		player.deathClip = Clip();

		// the first member stands in the player's way; the others, and any unlocked one, at home
		player.familyMembers = new FamilyMember[4];
		game.familyPanel = Make("FamilyPanel", null, Vector3.zero).AddComponent<FamilyPanel>();
		game.familyPanel.familyMembers = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			// Homes stand in a row at z -10: x 10, 13, 16 and 19 for members 1 to 4.
			Transform home = Make("Home" + (i + 1), null, new Vector3(10 + 3 * i, 0, -10)).transform;
			// Member 1 starts at (0, 0, 5), and member 2 starts on its home at (13, 0, -10).
			GameObject m = Make("FamilyMember" + (i + 1), null, i == 0 ? new Vector3(0, 0, 5) : home.position);
			m.AddComponent<Rigidbody>();
			Box(m, new Vector3(1, 2, 1));
			FamilyMember member = player.familyMembers[i] = m.AddComponent<FamilyMember>();
			member.model = Clips(Model(m.transform), 0.5f, "idle", "run", "attack");
			member.homeTransform = home;
			member.speakSource = m.AddComponent<AudioSource>();
			member.speakSource.clip = Clip();
			member.familyNumber = i + 1;
			member.speed = 300;
			game.familyPanel.familyMembers[i] = Make("Icon" + (i + 1), game.familyPanel.transform, Vector3.zero);
		}

		// the prefabs are kept under an inactive holder, in the generator's slot order
		EnemyGenerator generator = game.enemyGenerator = Make("EnemyGenerator", null, Vector3.zero).AddComponent<EnemyGenerator>();
		generator.enemyPool = Make("EnemyPool", generator.transform, Vector3.zero).transform;
		Transform prefabs = Make("Prefabs", null, Vector3.zero).transform;
		// The holder is made inactive before any enemy is built under it, so the prefabs are
		// inactive in the hierarchy from the start.
		prefabs.gameObject.SetActive(false);
		// Slot i holds the type numbered i + 1, as GetEnemyTypeNumber expects: kEnemyBat (1) goes
		// in slot 0 and kEnemyDuck (9) in slot 8.
		generator.enemies = new[] {
			MakeEnemy(prefabs, "Bat", Constants.EnemyType.kEnemyBat, Vector3.zero, 0.6f, true, true),
			MakeEnemy(prefabs, "Bear", Constants.EnemyType.kEnemyBear, Vector3.zero, 1.5f, true, true),
			MakeEnemy(prefabs, "Horse", Constants.EnemyType.kEnemyHorse, Vector3.zero, 1.5f, false, true),
			MakeEnemy(prefabs, "Croc", Constants.EnemyType.kEnemyCroc, Vector3.zero, 1f, true, true),
			MakeEnemy(prefabs, "Doberman", Constants.EnemyType.kEnemyDoberman, Vector3.zero, 1f, true, false),
			MakeEnemy(prefabs, "Wolf", Constants.EnemyType.kEnemyWolf, Vector3.zero, 1f, true, true),
			MakeEnemy(prefabs, "Rabbit", Constants.EnemyType.kEnemyRabbit, Vector3.zero, 0.4f, false, false),
			MakeEnemy(prefabs, "Chicken", Constants.EnemyType.kEnemyChicken, Vector3.zero, 0.4f, false, false),
			MakeEnemy(prefabs, "Duck", Constants.EnemyType.kEnemyDuck, Vector3.zero, 0.4f, false, false)
		};
		generator.placementDifference = 30;
		generator.maxBat = 1;
		generator.maxBear = 2;
		generator.maxHorse = 1;
		generator.maxCroc = 2;
		generator.maxDoberman = 2;
		generator.maxWolf = 2;
		generator.maxRabbit = 6;
		generator.maxChicken = 2;
		generator.maxDuck = 4;

		GameObject crocArea = Make("CrocArea", null, new Vector3(0, 0, 40), "CrocArea");
		crocArea.layer = kIgnoreRaycastLayer;
		// The croc area is a 10 × 4 × 4 trigger at z 40, spanning x -5 to 5 and z 38 to 42.
		Box(crocArea, new Vector3(10, 4, 4)).isTrigger = true;

		// Going out from the origin along x, the normal trigger at 30 comes before the big one at
		// 50. The wolves stand at x 40 and the big bear at x 60.
		EnemyCreatorPlace place = Make("BattlePlace", null, new Vector3(40, 0, 0)).AddComponent<EnemyCreatorPlace>();
		place.smallEnemies = new[] {
			Battler(place, "Wolf", Constants.EnemyType.kEnemyWolf, new Vector3(40, 0, 8), 1f),
			Battler(place, "Wolf", Constants.EnemyType.kEnemyWolf, new Vector3(40, 0, -8), 1f)
		};
		// Size 2 gives the big bear a 2 × 2 × 3 box.
		place.bigEnemy = Battler(place, "BigBEAR", Constants.EnemyType.kEnemyBear, new Vector3(60, 0, 10), 2f);
		Trigger(place, Constants.EnemyTriggerType.kEnemyTriggerNormal, new Vector3(30, 0, 0));
		Trigger(place, Constants.EnemyTriggerType.kEnemyTriggerBig, new Vector3(50, 0, 0));
		return game;
	}

	/*** the intro camera's animation event at its end ***/
	public static void PlayIntro(GameController game)
	{
		// One second at 0.02 s a frame is 50 frames, so every level script has had its Start
		// before the intro's end event.
		Engine.Run(1f);
		game.player.CameraRotationComplete();
	}

	/*** three level buttons, three star sprites each ***/
	public static LevelButton[] BuildMap()
	{
		return Enumerable.Range(1, 3).Select(i =>
		{
			LevelButton button = Make("Level" + i, null, Vector3.zero).AddComponent<LevelButton>();
			button.numberLabel = Make("Label", button.transform, Vector3.zero).AddComponent<UILabel>();
			button.lockSprite = Make("Lock", button.transform, Vector3.zero).AddComponent<UISprite>();
			button.lockSprite.spriteName = "Lock";
			button.starSprites = Enumerable.Range(1, 3).Select(s => Make("Star" + s, button.transform, Vector3.zero).AddComponent<UISprite>()).ToArray();
			foreach (UISprite star in button.starSprites)
				star.spriteName = "Star";
			return button;
		}).ToArray();
	}

	public static LiveSceneHandler BuildLive()
	{
		LiveSceneHandler handler = Make("LiveScene", null, Vector3.zero).AddComponent<LiveSceneHandler>();
		// Combination1 to Combination3 are made for a count of 3, all inactive from the start, so
		// any that is active later was switched on by a script.
		handler.liveCombinations = Enumerable.Range(1, Constants.kLiveCombinationCount).Select(i => Make("Combination" + i, handler.transform, Vector3.zero)).ToArray();
		foreach (GameObject combination in handler.liveCombinations)
			combination.SetActive(false);
		return handler;
	}
}
