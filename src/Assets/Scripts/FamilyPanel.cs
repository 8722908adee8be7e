using UnityEngine;

/*
 *  Controls the visibility of family member icons in the family panel.
 */
public class FamilyPanel : MonoBehaviour {
	public GameObject[] familyMembers;
	
	// Use this for initialization
	void Start () {
		
	}

	public void CheckForVisibleMembers(){
		for( int i = 0 ; i < familyMembers.Length ; i++){
			// Element i shows member number i+1; member numbers start at 1.
			familyMembers[i].SetActive(Controller.IsFamilyMemberUnlocked(i+1));
		}
	}
}
