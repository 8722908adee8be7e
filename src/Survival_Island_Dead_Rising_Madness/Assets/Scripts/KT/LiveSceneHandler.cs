/*
 * Activates the object chosen by Controller's combination value, then asks Controller to update
 * that value.
 */
using UnityEngine;

public class LiveSceneHandler : MonoBehaviour {

	public GameObject[] liveCombinations;

	#region Initial Methods

	// Use this for initialization
	void Start () {
		int value = Controller.GetCombinationValue();
		liveCombinations[value].SetActive(true);

		Controller.UpdateCombinationValue();
	}

	#endregion
}
