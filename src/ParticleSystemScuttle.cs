using UnityEngine;

/// <summary>
/// Destroys the object as soon as its particle system stops, including one that never started.
/// </summary>
public class ParticleSystemScuttle : MonoBehaviour {	

	// Update is called once per frame
	void Update () {
		if(!GetComponent<ParticleSystem>().isPlaying)
			GameObject.Destroy(gameObject);
	}
}
