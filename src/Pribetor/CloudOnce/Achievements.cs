/*
 * Holds the game's fixed set of 27 achievements. Each one is a static read-only UnifiedAchievement
 * created with a lower-case name and an id string, and a property with the same name returns it.
 * All the properties return their field and nothing else, so every caller gets the same object.
 * CloudOnceManager takes these objects: ReportAchievement calls ReportProgress on one, and the
 * achievements overlay walks UnifiedAchievement.All.
 */
namespace Pribetor.CloudOnce
{
	/// <summary>
	/// The game's achievements, the counterpart of Leaderboards: each pairs a lower-case name with
	/// ACHIEVEMENT_ID_ followed by the same name in upper case.
	/// </summary>
	public static class Achievements
	{
		/// <summary>
		/// These three fields are built in the order they are written, when the class is first
		/// used. The same holds for every field below.
		/// </summary>
		private static readonly Internal.UnifiedAchievement s_coins1 = new Internal.UnifiedAchievement("coins1", "ACHIEVEMENT_ID_COINS1");
		private static readonly Internal.UnifiedAchievement s_coins2 = new Internal.UnifiedAchievement("coins2", "ACHIEVEMENT_ID_COINS2");
		private static readonly Internal.UnifiedAchievement s_coins3 = new Internal.UnifiedAchievement("coins3", "ACHIEVEMENT_ID_COINS3");
		private static readonly Internal.UnifiedAchievement s_stars1 = new Internal.UnifiedAchievement("stars1", "ACHIEVEMENT_ID_STARS1");
		private static readonly Internal.UnifiedAchievement s_stars2 = new Internal.UnifiedAchievement("stars2", "ACHIEVEMENT_ID_STARS2");
		private static readonly Internal.UnifiedAchievement s_stars3 = new Internal.UnifiedAchievement("stars3", "ACHIEVEMENT_ID_STARS3");
		/// <summary>
		/// One achievement for each of three block kinds: dirt, wood and rock.
		/// </summary>
		private static readonly Internal.UnifiedAchievement s_blockskilleddirt = new Internal.UnifiedAchievement("blockskilleddirt", "ACHIEVEMENT_ID_BLOCKSKILLEDDIRT");
		private static readonly Internal.UnifiedAchievement s_blockskilledwood = new Internal.UnifiedAchievement("blockskilledwood", "ACHIEVEMENT_ID_BLOCKSKILLEDWOOD");
		private static readonly Internal.UnifiedAchievement s_blockskilledrock = new Internal.UnifiedAchievement("blockskilledrock", "ACHIEVEMENT_ID_BLOCKSKILLEDROCK");
		/// <summary>
		/// Five kill achievements, one for each kind of foe named in its field.
		/// </summary>
		private static readonly Internal.UnifiedAchievement s_slugskilled = new Internal.UnifiedAchievement("slugskilled", "ACHIEVEMENT_ID_SLUGSKILLED");
		private static readonly Internal.UnifiedAchievement s_stenchlingskilled = new Internal.UnifiedAchievement("stenchlingskilled", "ACHIEVEMENT_ID_STENCHLINGSKILLED");
		private static readonly Internal.UnifiedAchievement s_wormskilled = new Internal.UnifiedAchievement("wormskilled", "ACHIEVEMENT_ID_WORMSKILLED");
		private static readonly Internal.UnifiedAchievement s_stenchmenkilled = new Internal.UnifiedAchievement("stenchmenkilled", "ACHIEVEMENT_ID_STENCHMENKILLED");
		private static readonly Internal.UnifiedAchievement s_hankkilled = new Internal.UnifiedAchievement("hankkilled", "ACHIEVEMENT_ID_HANKKILLED");
		/// <summary>
		/// The allstars group has four levels, while every other numbered group has three.
		/// </summary>
		private static readonly Internal.UnifiedAchievement s_allstars1 = new Internal.UnifiedAchievement("allstars1", "ACHIEVEMENT_ID_ALLSTARS1");
		private static readonly Internal.UnifiedAchievement s_allstars2 = new Internal.UnifiedAchievement("allstars2", "ACHIEVEMENT_ID_ALLSTARS2");
		private static readonly Internal.UnifiedAchievement s_allstars3 = new Internal.UnifiedAchievement("allstars3", "ACHIEVEMENT_ID_ALLSTARS3");
		private static readonly Internal.UnifiedAchievement s_allstars4 = new Internal.UnifiedAchievement("allstars4", "ACHIEVEMENT_ID_ALLSTARS4");
		/// <summary>
		/// The bomb, rocket and laser groups each have three levels, numbered 1 to 3.
		/// </summary>
		private static readonly Internal.UnifiedAchievement s_bombdestroy1 = new Internal.UnifiedAchievement("bombdestroy1", "ACHIEVEMENT_ID_BOMBDESTROY1");
		private static readonly Internal.UnifiedAchievement s_bombdestroy2 = new Internal.UnifiedAchievement("bombdestroy2", "ACHIEVEMENT_ID_BOMBDESTROY2");
		private static readonly Internal.UnifiedAchievement s_bombdestroy3 = new Internal.UnifiedAchievement("bombdestroy3", "ACHIEVEMENT_ID_BOMBDESTROY3");
		private static readonly Internal.UnifiedAchievement s_rocketdestroy1 = new Internal.UnifiedAchievement("rocketdestroy1", "ACHIEVEMENT_ID_ROCKETDESTROY1");
		private static readonly Internal.UnifiedAchievement s_rocketdestroy2 = new Internal.UnifiedAchievement("rocketdestroy2", "ACHIEVEMENT_ID_ROCKETDESTROY2");
		private static readonly Internal.UnifiedAchievement s_rocketdestroy3 = new Internal.UnifiedAchievement("rocketdestroy3", "ACHIEVEMENT_ID_ROCKETDESTROY3");
		private static readonly Internal.UnifiedAchievement s_laserdestroy1 = new Internal.UnifiedAchievement("laserdestroy1", "ACHIEVEMENT_ID_LASERDESTROY1");
		private static readonly Internal.UnifiedAchievement s_laserdestroy2 = new Internal.UnifiedAchievement("laserdestroy2", "ACHIEVEMENT_ID_LASERDESTROY2");
		private static readonly Internal.UnifiedAchievement s_laserdestroy3 = new Internal.UnifiedAchievement("laserdestroy3", "ACHIEVEMENT_ID_LASERDESTROY3");

		/// <summary>
		/// Adding an achievement takes both a field above and a property here. A property with no
		/// field behind it would return null.
		/// </summary>
		public static Internal.UnifiedAchievement coins1
		{
			get { return s_coins1; }
		}

		public static Internal.UnifiedAchievement coins2
		{
			get { return s_coins2; }
		}

		public static Internal.UnifiedAchievement coins3
		{
			get { return s_coins3; }
		}

		public static Internal.UnifiedAchievement stars1
		{
			get { return s_stars1; }
		}

		public static Internal.UnifiedAchievement stars2
		{
			get { return s_stars2; }
		}

		public static Internal.UnifiedAchievement stars3
		{
			get { return s_stars3; }
		}

		public static Internal.UnifiedAchievement blockskilleddirt
		{
			get { return s_blockskilleddirt; }
		}

		public static Internal.UnifiedAchievement blockskilledwood
		{
			get { return s_blockskilledwood; }
		}

		public static Internal.UnifiedAchievement blockskilledrock
		{
			get { return s_blockskilledrock; }
		}

		public static Internal.UnifiedAchievement slugskilled
		{
			get { return s_slugskilled; }
		}

		public static Internal.UnifiedAchievement stenchlingskilled
		{
			get { return s_stenchlingskilled; }
		}

		public static Internal.UnifiedAchievement wormskilled
		{
			get { return s_wormskilled; }
		}

		public static Internal.UnifiedAchievement stenchmenkilled
		{
			get { return s_stenchmenkilled; }
		}

		public static Internal.UnifiedAchievement hankkilled
		{
			get { return s_hankkilled; }
		}

		public static Internal.UnifiedAchievement allstars1
		{
			get { return s_allstars1; }
		}

		public static Internal.UnifiedAchievement allstars2
		{
			get { return s_allstars2; }
		}

		public static Internal.UnifiedAchievement allstars3
		{
			get { return s_allstars3; }
		}

		/// <summary>
		/// The getter returns the same shared instance each time, so progress reported through it
		/// is seen through every other reference.
		/// </summary>
		public static Internal.UnifiedAchievement allstars4
		{
			get { return s_allstars4; }
		}

		public static Internal.UnifiedAchievement bombdestroy1
		{
			get { return s_bombdestroy1; }
		}

		public static Internal.UnifiedAchievement bombdestroy2
		{
			get { return s_bombdestroy2; }
		}

		public static Internal.UnifiedAchievement bombdestroy3
		{
			get { return s_bombdestroy3; }
		}

		public static Internal.UnifiedAchievement rocketdestroy1
		{
			get { return s_rocketdestroy1; }
		}

		public static Internal.UnifiedAchievement rocketdestroy2
		{
			get { return s_rocketdestroy2; }
		}

		public static Internal.UnifiedAchievement rocketdestroy3
		{
			get { return s_rocketdestroy3; }
		}

		public static Internal.UnifiedAchievement laserdestroy1
		{
			get { return s_laserdestroy1; }
		}

		public static Internal.UnifiedAchievement laserdestroy2
		{
			get { return s_laserdestroy2; }
		}

		/// <summary>
		/// This is the last of the 27 properties, one for each field.
		/// </summary>
		public static Internal.UnifiedAchievement laserdestroy3
		{
			get { return s_laserdestroy3; }
		}
	}
}
