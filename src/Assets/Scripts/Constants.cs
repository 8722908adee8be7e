/*
 *  The game's enums and fixed values.
 */
public class Constants {

	// Enemy types, in the order of the enemy generator's slots
	public enum EnemyType {
		/// <summary>
		/// kEnemyNone takes 0, so each real type is one above its generator slot: kEnemyBat is 1
		/// and goes in slot 0.
		/// </summary>
		kEnemyNone,
		kEnemyBat,
		kEnemyBear,
		kEnemyHorse,
		kEnemyCroc,
		kEnemyDoberman,
		kEnemyWolf,
		kEnemyRabbit,
		kEnemyChicken,
		kEnemyDuck
	}

	public enum ExtraType {
		kExtraTypeNone,
		kExtraMate
	}

	public enum GameType {
		kGameTypeNormal,
		kGameTypeBattles
	}

	public enum EnemyTriggerType {
		kEnemyTriggerNormal,
		kEnemyTriggerBig
	}

	public enum EnemyState {
		kEnemyFree,
		kEnemyIdle,
		kEnemyRunning,
		kEnemyChangingDirection,
		kEnemyAttacking,
		kEnemyDead
	}

	/// <summary>
	/// Program's move and stop commands pick among the first three states.
	/// </summary>
	public enum PlayerState {
		kPlayerIdle,
		kPlayerWalking,
		kPlayerRunning,
		kPlayerJumpingUp,
		kPlayerJumpingDown,
		kPlayerAttacking,
		kPlayerTakingDamage,
		kPlayerDead
	}

	public enum FamilyMemberState {
		kFamilyMemberFree,
		kFamilyMemberIdle,
		kFamilyMemberRunning,
		kFamilyMemberRunningBack,
		kFamilyMemberChangingDirection,
		kFamilyMemberAttacking,
		kFamilyMemberDead
	}

	public enum HelpState {
		kHelpOn,
		kHelpNoEnemy,
		kHelpNoFamily
	}

	//-----------------------------------------
	// Fixed values
	
	public const int kPlayerStrength = 50;
	public const int kPlayerSpeed = 300;
	/// <summary>
	/// Controller wraps the saved combination value modulo this count, so with 3 it goes 0, 1, 2,
	/// 0.
	/// </summary>
	public const int kLiveCombinationCount = 3;
}
