/*
 * Opens the serialized link through Application.OpenURL when GoToURL is called.
 */
using UnityEngine;

public class ClickableURL : MonoBehaviour 
{
	[SerializeField]
	private string linkURL;

	public void GoToURL()
	{
		Application.OpenURL (linkURL);
	}
}
