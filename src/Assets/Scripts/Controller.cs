/*
 *  Keeps the game's state across levels; what must outlast a run is saved through KTPlayerPrefs.
 */
public static class Controller {

	// Private members
	
	private static Constants.GameType gameType = Constants.GameType.kGameTypeNormal;
	private static int playerAttackType = 0;
	
	/******************************************************************************************/
	
	public static Constants.GameType GetGameType(){
		return gameType;
	}
	
	/*
	 *  Chosen by the menu before a level loads.
	 */
	public static void SetGameType(Constants.GameType type){
		gameType = type;
	}
	
	/******************************************************************************************/
	
	/*
	 *  Family members are numbered 1 to 4.
	 */
	public static bool IsFamilyMemberUnlocked(int familyNumber){
		return KTPlayerPrefs.GetInt("FamilyMember" + familyNumber) == 1;
	}
	
	public static void UnlockFamilyMember(int familyNumber){
		KTPlayerPrefs.SetInt("FamilyMember" + familyNumber, 1);
	}
	
	/******************************************************************************************/
	
	public static int GetStrength(){
		return Constants.kPlayerStrength;
	}
	
	public static int GetSpeed(){
		return Constants.kPlayerSpeed;
	}
	
	/******************************************************************************************/
	
	/*
	 *  The player's next attack alternates between its two attack animations.
	 */
	public static int GetPlayerAttackType(){
		return playerAttackType;
	}
	
	public static void SetPlayerAttackType(){
		playerAttackType = 1 - playerAttackType;
	}
	
	/******************************************************************************************/
	
	public static void UnlockCrocBoss(){
		KTPlayerPrefs.SetInt("CrocBoss", 1);
	}
	
	public static void UnlockBatBoss(){
		KTPlayerPrefs.SetInt("BatBoss", 1);
	}
	
	public static void UnlockBearBoss(){
		KTPlayerPrefs.SetInt("BearBoss", 1);
	}
	
	public static void UnlockHorseBoss(){
		KTPlayerPrefs.SetInt("HorseBoss", 1);
	}
	
	/******************************************************************************************/
	
	public static void UpdateKills(int typeNumber, int count){
		KTPlayerPrefs.SetInt("Kills" + typeNumber, KTPlayerPrefs.GetInt("Kills" + typeNumber) + count);
	}
	
	public static void UpdateCurrency(int value){
		KTPlayerPrefs.SetInt("Currency", KTPlayerPrefs.GetInt("Currency") + value);
	}
	
	/******************************************************************************************/
	
	/*
	 *  The live combination to show next; wraps round at the number of combinations.
	 */
	public static int GetCombinationValue(){
		return KTPlayerPrefs.GetInt("LiveCombination");
	}
	
	public static void UpdateCombinationValue(){
		KTPlayerPrefs.SetInt("LiveCombination", (GetCombinationValue() + 1) % Constants.kLiveCombinationCount);
	}
}
