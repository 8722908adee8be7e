/*
 * Runs a countdown bar on a UISlider. Init sets the full time, the caller drains it by calling
 * UpdateSlider each frame, and SliderEmpty fires once when it reaches zero.
 */
using UnityEngine;

public class KTSlider : MonoBehaviour
{
	#region Delegates

	public delegate void KTSliderDelegate();

	#endregion

	#region Events

	public event KTSliderDelegate SliderEmpty;

	#endregion

	private UISlider slider;
	private bool canUpdateSlider;
	private float maxValue;
	private float changingVal;

	#region Initial Methods

	// Use this for initialization
	void Start ()
	{
		AssignSlider();
	}

	#endregion

	#region Public Helper Methods

	void AssignSlider()
	{
		if(slider == null)
		{
			slider = gameObject.GetComponent<UISlider>();
		}
	}

	public void Init(float val)
	{
		maxValue = val;
		changingVal = val;
		
		if(slider == null)
		{
			slider = gameObject.GetComponent<UISlider>();
		}
		
		canUpdateSlider = true;
	}

	public void UpdateSlider()
	{
		if(canUpdateSlider)
		{
			changingVal -= Time.deltaTime;

			// For example, after Init(10) and 2.5 s the bar shows 0.75.
			slider.value = changingVal/maxValue;

			if(changingVal <= 0)
			{
				canUpdateSlider = false;
				if(SliderEmpty != null)
				{
					SliderEmpty();
				}
			}
		}
	}

	public void SetValue(int curValue, int maxValue)
	{
		AssignSlider();
		// The float cast avoids integer division: 3 of 4 shows 0.75, not 0.
		slider.value = (float)curValue/maxValue;
	}

	public void UpdateSliderValue(float val)
	{
		// Takes extra time off, clamped at zero; the next UpdateSlider then fires SliderEmpty.
		changingVal -= val;
		if(changingVal < 0)
		{
			changingVal = 0;
		}
	}

	#endregion
}
