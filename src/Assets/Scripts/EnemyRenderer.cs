using UnityEngine;

//inner script sits on mesh renderer, and as soon as the renderer is no longer visible from cam ,he disables the parent.
public class EnemyRenderer : MonoBehaviour {
	public Enemy parent;
	
	void OnBecameInvisible ()
	{
		// Fires once no camera sees the renderer, editor scene cameras included.
		parent.Remove();
	}
}
