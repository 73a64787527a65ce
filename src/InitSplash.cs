/*
 * Waits one second, then loads the scene named in nextScene.
 */
using UnityEngine;
using System.Collections;

public class InitSplash : MonoBehaviour {

	public string nextScene = "Init";

	IEnumerator Start () {
		
		yield return new WaitForSeconds(1f);
		Application.LoadLevel(nextScene);
		
	}
	
	
	
}
