/*
 * Exposes one public method that deactivates this object, for other components or events to call.
 */
using UnityEngine;

public class GameObjectHelper : MonoBehaviour 
{
	public void DisableGameobject()
	{
		gameObject.SetActive (false);
	}
}
