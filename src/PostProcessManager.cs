/*
 * Swaps the profile on this GameObject's PostProcessingBehaviour between the two assigned profiles
 * and records the choice in currentProfile. ppBehaviour is fetched in Awake, so
 * ChangePostProcessBehaviour depends on Awake having run first.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;

public class PostProcessManager : MonoBehaviour {

	public enum POSTPROCESS_PROFILES
		{ NORMAL, MALICE}

	//Public variables
	public PostProcessingProfile normal;
	public PostProcessingProfile malice;

	//Private variables
	private PostProcessingBehaviour ppBehaviour;
	
	//Setters
	public POSTPROCESS_PROFILES currentProfile;

    //------------------------------------------------------------------------------------
	
	public void Awake ()
    {
		ppBehaviour = GetComponent<PostProcessingBehaviour>();
	}
	
	public void ChangePostProcessBehaviour (POSTPROCESS_PROFILES newProfile)
    {
		switch (newProfile)
        {
			case POSTPROCESS_PROFILES.NORMAL: ppBehaviour.profile = normal; break;
			case POSTPROCESS_PROFILES.MALICE: ppBehaviour.profile = malice; break;
		}

		currentProfile = newProfile;
	}
}
