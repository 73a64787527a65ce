using UnityEngine;

public class Snotball : MonoBehaviour
{	
	// Use this for initialization
	void Start()
	{
		
	}

	// Update is called once per frame
	void Update()
	{
      if(Player.instance.gamePaused)
      {
         return;
      }
      
		// Moves along its own negative up axis at 250 units per second.
		transform.position += transform.up * -250f * Time.deltaTime;

		// Removed once off screen.
		if(!GetComponent<Renderer>().isVisible)
		{
			Destroy(gameObject);
		}
	}

	void OnTriggerEnter(Collider collide)
	{
		if(collide.name == "Player")
		{
			collide.GetComponent<Player>().HitFlash(20, false);
			Destroy(gameObject);
		}
	}
}
