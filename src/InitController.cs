/*
 * Caps the frame rate at 60 and picks quality level 1 when the camera's target resolution height
 * reaches its native height, otherwise level 0.
 */
using UnityEngine;

public class InitController : MonoBehaviour {
	
    public tk2dCamera cam;

	void Start() {
		
		Application.targetFrameRate = 60;

        Debug.Log("cam.TargetResolution: "+cam.TargetResolution);
        print(cam.TargetResolution.y +"/"+ cam.nativeResolutionHeight);
        if (cam.TargetResolution.y >= cam.nativeResolutionHeight) {
            QualitySettings.SetQualityLevel(1);
        } else {
            QualitySettings.SetQualityLevel(0);
        }
        Debug.Log("Quality: "+QualitySettings.GetQualityLevel());
	}
	
}
