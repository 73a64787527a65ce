/*
 * Each frame, counts down the timed trail entries, drops expired ones, and applies any live trail
 * on the player's tile. Stink drains 0.1 health per frame unless the player has resist, and plays
 * a random voice line on entry; slime sets the player's current speed to the slime speed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ParticleTrail : MonoBehaviour
{
	private LevelLoader levelLoader;

	private bool playerEnteredStink;

	public List<TrailDuration> trails = new List<TrailDuration>();

	// Use this for initialization
	private void Start ()
	{
		this.levelLoader = (FindObjectOfType (typeof(LevelLoader)) as LevelLoader);
	}
	
	// Update is called once per frame
	private void Update ()
	{
		if (this.trails.Count > 0) {
			var noStinkDamage = true;
			for (var i = 0; i < this.trails.Count; i++) {
				var trail = this.trails [i];
				if (trail.duration > 0f) {
					trail.duration -= Time.deltaTime;
				}

				if (trail.duration <= 0f) {
					this.trails.RemoveAt (i);
					// Step back so the entry that shifted into slot i is not skipped.
					i--;
				} else {
					var player = this.levelLoader.player.GetComponent<Player> ();
					if (trail.x == player.x && trail.y == player.y) {
						if (trail.type == "Stink" && !player.powerResist) {
							noStinkDamage = false;
							player.UpdateHealth (-0.1f, false, false, false);

							if (!this.playerEnteredStink) {
								this.playerEnteredStink = true;
								var options = new[] {"it_smells", "that_stinks", "cough_1", "uh_oh"};
								SoundManager.PlaySound (options [UnityEngine.Random.Range (0, options.Length)], true, true, 0f);
							}
						} else if (trail.type == "Slime") {
							player.moveSpeedCurr = player.moveSpeedSlime;
						}
					}

					this.trails [i] = trail;
				}
			}

			// Reset only after a frame with no stink damage, so re-entering stink plays a line
			// again.
			if (noStinkDamage) {
				this.playerEnteredStink = false;
			}
		}
	}
}
