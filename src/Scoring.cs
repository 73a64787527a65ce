using UnityEngine;

/// <summary>
/// Tracks the running score, animates the HUD counter toward it and works out the level's star
/// target from the collectable totals.
/// </summary>
public class Scoring : MonoBehaviour
{	
	public tk2dSprite starhud;
	public tk2dTextMesh scorehud;
   /// <summary>
   /// The displayed value, which counts up toward currentScore each frame.
   /// </summary>
   private int tweenscore;
   
	[HideInInspector] public int currentScore;
	[HideInInspector] public int requiredScore;
	[HideInInspector] public int BreakGrassTotal;
	[HideInInspector] public int BreakStoneTotal;
	[HideInInspector] public int BreakWoodTotal;
	[HideInInspector] public int SmartBombTotal;
	[HideInInspector] public int BombTotal;
	[HideInInspector] public int MissileTotal;
	[HideInInspector] public int PeaTotal;
	[HideInInspector] public int GasMaskTotal;
	[HideInInspector] public int RainbowTotal;
	[HideInInspector] public int BarfTotal;
	[HideInInspector] public int HealthTotal;
	[HideInInspector] public int CoinTotal;
	[HideInInspector] public int PillbugNormalTotal;
	[HideInInspector] public int StenchlingTotal;
	[HideInInspector] public int SlugTotal;
	[HideInInspector] public int WormTotal;

   private int highscore;
	
   private void Start()
   {
      // A stored score that is non-zero and at least the target also lights the debug star.
      highscore = SaveManager.FindStat("score");
   }
   
   private void Update()
   {
      ShowScore();
   }
   
   //Called from Player.cs
	public void AddPoints(string key)
	{
      //Get how many points this type is worth
		int pointType = SaveManager.ScoreValues[key];
      //Get current multiplier
      int multiplier = SaveManager.ScoreValues["ScoreMultiplier"];
      
      //Calc score for this action
      int score = pointType * multiplier;
      
      //Add it to current score
      currentScore += score;
	}
   
   private void OnGUI()
   {
      if(SaveManager.DebugBuild)
      {
         float resx = (float)Screen.width;
         // Scales the GUI from a 768-wide reference layout to the real screen width.
         float divisor = resx / 768;
         Matrix4x4 svMat = Matrix4x4.Scale (new Vector3 (divisor, divisor, divisor));
         GUI.matrix = svMat;
         GUI.skin.label.alignment = TextAnchor.UpperRight;

         // requiredScore of 0 means not yet computed, so the star stays off.
         if((currentScore >= requiredScore && requiredScore != 0) || (highscore >= requiredScore && requiredScore != 0))
         {   
            GUI.Label(new Rect(563, 100, 200, 25), "[*] " + System.String.Format("{0:N0}", currentScore));
         }
         else
         {
            GUI.Label(new Rect(563, 100, 200, 25), "[] " + System.String.Format("{0:N0}", currentScore));
         }
      }
   }
   
   public void ResetScore()
   {
      currentScore = 0;
      tweenscore = 0;
      UpdateScore();
   }

   public void ShowScore(int newPoints = 0)
   {
      if(tweenscore < currentScore)
      {
         // Step grows with the gap plus 200 per second. For example, a gap of 1000 at dt 0.016
         // gives (1000+200)*0.016 = 19 points. The int cast drops fractions, so frames above about
         // 200 fps add 0 and the counter stalls until frame time rises.
         tweenscore += (int)((Mathf.Abs(tweenscore - currentScore) + 200) * Time.deltaTime);
      }
      else
      {
         // An overshoot or a lower score snaps straight to currentScore.
         tweenscore = currentScore;
      }
      
      UpdateScore();
   }
   
   private void UpdateScore()
   {
      scorehud.text = System.String.Format("{0:N0}", tweenscore);
      
      // The star lights from the animated value, so it turns on only once the counter has climbed
      // past the target.
      if(tweenscore >= requiredScore && requiredScore != 0)
      {
         starhud.SetSprite("staron");
      }
      else
      {
         starhud.SetSprite("staroff");
      }
   }

	//Grab all the totals for the given level
	public void CreateScoring()
	{
      //Only run this once, since the information
      //will be static during the level and unchanged
		if(requiredScore <= 0)
		{
			// Each line adds a share of the maximum points for its type. For example, 10 grass
			// blocks worth 5 with multiplier 2 at 0.8 gives 10*5*2*0.8 = 80.
			int ptemp = 0;
			ptemp += addScore("BreakGrass", BreakGrassTotal, 0.8f);
			ptemp += addScore("BreakStone", BreakStoneTotal, 0.7f);
			ptemp += addScore("BreakWood",  BreakWoodTotal,  0.7f);
			ptemp += addScore("SmartBombPickup", SmartBombTotal, 0.5f);
			ptemp += addScore("BombPickup",      BombTotal,      0.5f);
			ptemp += addScore("MissilePickup",   MissileTotal,   0.5f);
			ptemp += addScore("PeaPickup",       PeaTotal,       0.5f);
         ptemp += addScore("GasMaskPickup",   GasMaskTotal,   0.5f);
			ptemp += addScore("RainbowPickup",   RainbowTotal,   0.5f);
			ptemp += addScore("BarfPickup",      BarfTotal,      0.5f);
			ptemp += addScore("HealthPickup",    HealthTotal,    0.5f);
			ptemp += addScore("CoinPickup",      CoinTotal,      0.6f);
			ptemp += addScore("PillbugNormalPickup", PillbugNormalTotal, 1.0f);
			ptemp += addScore("StenchlingKill", StenchlingTotal, 0.5f);
			ptemp += addScore("SlugKill",       SlugTotal,       0.5f);
			ptemp += addScore("WormKill",       WormTotal,       0.5f);
			requiredScore = ptemp;
		}
	}
   
   /// <summary>
   /// Truncates toward zero, so small totals can add nothing.
   /// </summary>
   private int addScore(string key, int amount, float percentage)
	{
		//Construct score to hit for level completion (highscore)
		//Find the point value of the collectable
		int pValue = SaveManager.ScoreValues[key];
      //Get current multiplier
      int multiplier = SaveManager.ScoreValues["ScoreMultiplier"];
		//Calc score for amount of collectables for level
		int score = pValue * amount;
      //Apply collectable score multiplier
		score *= multiplier;
		//Save score as float for percent calc
		float pScore = (float)score;
		//Apply percent bonus
		pScore *= percentage;
		//Re-cast score to int to add for total score
      
      return (int)pScore;
	}
}
