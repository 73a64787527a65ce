/*
 * Shows the average frames per second on this object's tk2dTextMesh, refreshed every
 * updateInterval seconds and coloured red below 10, yellow below 30 and green otherwise.
 */
using UnityEngine;

public class HUDFPS : MonoBehaviour {
	public float updateInterval = 0.5f;

	private float accum   = 0; 
	private int   frames  = 0; 
	private float timeleft; 

	void  Start()
	{
		timeleft = updateInterval;  
	}

	void  Update()
	{
		timeleft -= Time.deltaTime;
		// Sums each frame's instant rate scaled by timeScale; e.g. three frames of 0.02 s give
		// accum 150 and fps 50, while a timeScale of 0 reads as 0 FPS.
		accum += Time.timeScale/Time.deltaTime;
		++frames;
		
		// Interval ended - update GUI text and start new interval
		if(timeleft <= 0.0)
		{
			
			// display two fractional digits (f2 format)
			float fps = accum/frames;
			string format = System.String.Format("{0:F2} FPS",fps);
		


			gameObject.GetComponent<tk2dTextMesh>().text = format;
			if(fps < 10)
				gameObject.GetComponent<tk2dTextMesh>().color = Color.red;
			else if(fps < 30)
				gameObject.GetComponent<tk2dTextMesh>().color = Color.yellow;
			else
				gameObject.GetComponent<tk2dTextMesh>().color = Color.green;
			// Resetting all three counters starts a fresh averaging window.
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;

				
			gameObject.GetComponent<tk2dTextMesh>().Commit();	
		}
	}
}
