/*
 * Frees unused assets, waits GCTime seconds, then tells the MainController the next scene may load
 * and destroys its own object.
 */
using UnityEngine;
using System.Collections;
public class LoadingController : MonoBehaviour {
	MainController mainController;
	
	float GCTime = 2f;
	
	void Start(){
		mainController = FindObjectOfType(typeof(MainController)) as MainController;
		StartCoroutine(LoadNext());
	}
	
	IEnumerator LoadNext(){
		print("Collecting Garbage Between Scenes...");
		yield return Resources.UnloadUnusedAssets();
		yield return new WaitForSeconds(GCTime);
		mainController.LoadNextSceneComplete();
		Destroy(gameObject);
	}
}
