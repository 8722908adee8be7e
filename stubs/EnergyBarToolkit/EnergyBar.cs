/*** Stand-in for EnergyBarToolkit: the bar keeps its values; nothing is drawn ***/
using UnityEngine;

namespace EnergyBarToolkit
{
	public class EnergyBar : MonoBehaviour
	{
		public int valueCurrent;
		public int valueMax;

		public void SetValueMax(int value) { valueMax = value; }
		public void SetValueCurrent(int value) { valueCurrent = value; }
	}

	public class FilledRenderer3D : MonoBehaviour
	{
		public Color textureBarColor;
	}
}
