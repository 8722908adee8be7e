/*
 * Sets up one map level button: shows the level number, shows the lock when the level is locked,
 * and for unlocked levels switches stars beyond the earned count to their background sprite.
 */
using UnityEngine;

public class LevelButton : MonoBehaviour
{
	public UISprite[] starSprites;
	public UISprite lockSprite;
	public UILabel numberLabel;

	#region Initial Methods

	// Use this for initialization
	void Start ()
	{
	}

	#endregion

	#region Public Methods

	public void Init(int levelNumber, bool isUnlocked, int stars)
	{
		numberLabel.text = levelNumber.ToString ();
		lockSprite.gameObject.SetActive(!isUnlocked);

		if(isUnlocked)
		{
			for(int i = 0; i < starSprites.Length; i++)
			{
				string name = starSprites[i].spriteName;
				// For example, stars 1 with three sprites marks the second and third; the Contains
				// check keeps the suffix from being added twice.
				if(i+1 > stars)
				{
					if(!name.Contains("Background"))
					{
						name += "_Background";
					}
				}
				starSprites[i].spriteName = name;
			}
		}
		else
		{
			for(int i = 0; i < starSprites.Length; i++)
			{
				starSprites[i].gameObject.SetActive(false);
			}
		}
	}

	#endregion
}
