/*** Stand-in for NGUI: the widgets' values that the scripts set; nothing is drawn ***/
using UnityEngine;

public class UISprite : MonoBehaviour
{
	public string spriteName;
}

public class UILabel : MonoBehaviour
{
	public string text;
}

public class UISlider : MonoBehaviour
{
	/// <summary>
	/// A negative value is kept as set in this stub; NGUI clamps it to 0..1.
	/// </summary>
	public float value;
}
