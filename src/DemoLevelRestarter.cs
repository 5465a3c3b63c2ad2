/*
 * Lets F1 and F2 load scene index 0 or 1 on any frame, and LoadLevel loads any index; with
 * dontDestroyOnLoad set, the object survives those loads so the keys keep working.
 */
using UnityEngine;


public class DemoLevelRestarter : MonoBehaviour 
{
    public bool dontDestroyOnLoad;
	void Awake()
	{
        if(dontDestroyOnLoad)
            DontDestroyOnLoad(this.gameObject);
	}

	void Update()
	{
        if(Input.GetKeyDown(KeyCode.F1))
        {
            Application.LoadLevel(0);
        }
        if(Input.GetKeyDown(KeyCode.F2))
        {
            Application.LoadLevel(1);
        }
	
	}

	public void LoadLevel(int index)
	{
		Application.LoadLevel (index);
	}
}
