/*
 * Gathers the program's leaderboards into fixed, shared objects of type
 * Internal.UnifiedLeaderboard. Each object is built once from a pair of strings and then exposed
 * through a read-only static property. The runtime creates the backing fields before the first of
 * them is read, so callers need no setup call and need not make their calls in any order. Every
 * property hands back the same object on each read, so whatever that object keeps is shared by all
 * code that uses the property. The names fall into two standalone boards, four numbered boards and
 * four numbered series of sub-boards.
 */
namespace Pribetor.CloudOnce
{
	/// <summary>
	/// Being static, the class cannot be instantiated or inherited. It has no methods of its own:
	/// its whole behaviour is the field initializers below and the getters that return them. There
	/// is no static constructor, so the C# rules let the runtime run the initializers at any point
	/// up to the first field access, not necessarily at program start. If any one constructor call
	/// below throws, the whole type fails to initialize. Every later access to any property in this
	/// class then raises TypeInitializationException, not only access to the board that failed.
	/// </summary>
	public static class Leaderboards
	{
		/// <summary>
		/// Each field pairs a lower-case name with a second string built by a fixed rule: the
		/// prefix LEADERBOARD_ID_ followed by the same name in upper case, so "lbtotalscores"
		/// becomes "LEADERBOARD_ID_LBTOTALSCORES". A new board added here should keep that rule,
		/// since both strings of a pair are written out by hand and nothing in this class checks
		/// that they match. The readonly modifier stops the reference from being replaced after
		/// initialization; it does not stop changes inside the object itself.
		/// </summary>
		private static readonly Internal.UnifiedLeaderboard s_lbtotalscores = new Internal.UnifiedLeaderboard("lbtotalscores", "LEADERBOARD_ID_LBTOTALSCORES");
		/// <summary>
		/// Second standalone board. Like the field above, neither of its strings has a numeric
		/// part, so it belongs to no series.
		/// </summary>
		private static readonly Internal.UnifiedLeaderboard s_lboverall = new Internal.UnifiedLeaderboard("lboverall", "LEADERBOARD_ID_LBOVERALL");
		/// <summary>
		/// The four numbered boards, lb1 to lb4, come next. Each number is also the first number of
		/// one series of sub-boards further down; for example, lb2 goes with lb2_1 to lb2_24.
		/// Nothing in this class links a board to its series: the link exists only in the names, so
		/// renaming one side does not update the other.
		/// </summary>
		private static readonly Internal.UnifiedLeaderboard s_lb1 = new Internal.UnifiedLeaderboard("lb1", "LEADERBOARD_ID_LB1");
		private static readonly Internal.UnifiedLeaderboard s_lb2 = new Internal.UnifiedLeaderboard("lb2", "LEADERBOARD_ID_LB2");
		private static readonly Internal.UnifiedLeaderboard s_lb3 = new Internal.UnifiedLeaderboard("lb3", "LEADERBOARD_ID_LB3");
		private static readonly Internal.UnifiedLeaderboard s_lb4 = new Internal.UnifiedLeaderboard("lb4", "LEADERBOARD_ID_LB4");
		/// <summary>
		/// Series for board 1, with names of the form lbN_M, where N is the board and M the
		/// position in its series. Fields are initialized in the order they are written, so this
		/// series is built after the six boards above and before series 2. Only a constructor with
		/// side effects could make that order visible.
		/// </summary>
		private static readonly Internal.UnifiedLeaderboard s_lb1_1 = new Internal.UnifiedLeaderboard("lb1_1", "LEADERBOARD_ID_LB1_1");
		private static readonly Internal.UnifiedLeaderboard s_lb1_2 = new Internal.UnifiedLeaderboard("lb1_2", "LEADERBOARD_ID_LB1_2");
		private static readonly Internal.UnifiedLeaderboard s_lb1_3 = new Internal.UnifiedLeaderboard("lb1_3", "LEADERBOARD_ID_LB1_3");
		private static readonly Internal.UnifiedLeaderboard s_lb1_4 = new Internal.UnifiedLeaderboard("lb1_4", "LEADERBOARD_ID_LB1_4");
		private static readonly Internal.UnifiedLeaderboard s_lb1_5 = new Internal.UnifiedLeaderboard("lb1_5", "LEADERBOARD_ID_LB1_5");
		private static readonly Internal.UnifiedLeaderboard s_lb1_6 = new Internal.UnifiedLeaderboard("lb1_6", "LEADERBOARD_ID_LB1_6");
		private static readonly Internal.UnifiedLeaderboard s_lb1_7 = new Internal.UnifiedLeaderboard("lb1_7", "LEADERBOARD_ID_LB1_7");
		private static readonly Internal.UnifiedLeaderboard s_lb1_8 = new Internal.UnifiedLeaderboard("lb1_8", "LEADERBOARD_ID_LB1_8");
		private static readonly Internal.UnifiedLeaderboard s_lb1_9 = new Internal.UnifiedLeaderboard("lb1_9", "LEADERBOARD_ID_LB1_9");
		private static readonly Internal.UnifiedLeaderboard s_lb1_10 = new Internal.UnifiedLeaderboard("lb1_10", "LEADERBOARD_ID_LB1_10");
		private static readonly Internal.UnifiedLeaderboard s_lb1_11 = new Internal.UnifiedLeaderboard("lb1_11", "LEADERBOARD_ID_LB1_11");
		private static readonly Internal.UnifiedLeaderboard s_lb1_12 = new Internal.UnifiedLeaderboard("lb1_12", "LEADERBOARD_ID_LB1_12");
		private static readonly Internal.UnifiedLeaderboard s_lb1_13 = new Internal.UnifiedLeaderboard("lb1_13", "LEADERBOARD_ID_LB1_13");
		private static readonly Internal.UnifiedLeaderboard s_lb1_14 = new Internal.UnifiedLeaderboard("lb1_14", "LEADERBOARD_ID_LB1_14");
		private static readonly Internal.UnifiedLeaderboard s_lb1_15 = new Internal.UnifiedLeaderboard("lb1_15", "LEADERBOARD_ID_LB1_15");
		private static readonly Internal.UnifiedLeaderboard s_lb1_16 = new Internal.UnifiedLeaderboard("lb1_16", "LEADERBOARD_ID_LB1_16");
		private static readonly Internal.UnifiedLeaderboard s_lb1_17 = new Internal.UnifiedLeaderboard("lb1_17", "LEADERBOARD_ID_LB1_17");
		private static readonly Internal.UnifiedLeaderboard s_lb1_18 = new Internal.UnifiedLeaderboard("lb1_18", "LEADERBOARD_ID_LB1_18");
		private static readonly Internal.UnifiedLeaderboard s_lb1_19 = new Internal.UnifiedLeaderboard("lb1_19", "LEADERBOARD_ID_LB1_19");
		private static readonly Internal.UnifiedLeaderboard s_lb1_20 = new Internal.UnifiedLeaderboard("lb1_20", "LEADERBOARD_ID_LB1_20");
		private static readonly Internal.UnifiedLeaderboard s_lb1_21 = new Internal.UnifiedLeaderboard("lb1_21", "LEADERBOARD_ID_LB1_21");
		private static readonly Internal.UnifiedLeaderboard s_lb1_22 = new Internal.UnifiedLeaderboard("lb1_22", "LEADERBOARD_ID_LB1_22");
		private static readonly Internal.UnifiedLeaderboard s_lb1_23 = new Internal.UnifiedLeaderboard("lb1_23", "LEADERBOARD_ID_LB1_23");
		/// <summary>
		/// Last field of series 1. The series holds 24 boards, lb1_1 to lb1_24, with no gaps in the
		/// numbering.
		/// </summary>
		private static readonly Internal.UnifiedLeaderboard s_lb1_24 = new Internal.UnifiedLeaderboard("lb1_24", "LEADERBOARD_ID_LB1_24");
		/// <summary>
		/// Series for board 2, again numbered 1 to 24. The second string follows the same rule; for
		/// example, "lb2_13" becomes "LEADERBOARD_ID_LB2_13".
		/// </summary>
		private static readonly Internal.UnifiedLeaderboard s_lb2_1 = new Internal.UnifiedLeaderboard("lb2_1", "LEADERBOARD_ID_LB2_1");
		private static readonly Internal.UnifiedLeaderboard s_lb2_2 = new Internal.UnifiedLeaderboard("lb2_2", "LEADERBOARD_ID_LB2_2");
		private static readonly Internal.UnifiedLeaderboard s_lb2_3 = new Internal.UnifiedLeaderboard("lb2_3", "LEADERBOARD_ID_LB2_3");
		private static readonly Internal.UnifiedLeaderboard s_lb2_4 = new Internal.UnifiedLeaderboard("lb2_4", "LEADERBOARD_ID_LB2_4");
		private static readonly Internal.UnifiedLeaderboard s_lb2_5 = new Internal.UnifiedLeaderboard("lb2_5", "LEADERBOARD_ID_LB2_5");
		private static readonly Internal.UnifiedLeaderboard s_lb2_6 = new Internal.UnifiedLeaderboard("lb2_6", "LEADERBOARD_ID_LB2_6");
		private static readonly Internal.UnifiedLeaderboard s_lb2_7 = new Internal.UnifiedLeaderboard("lb2_7", "LEADERBOARD_ID_LB2_7");
		private static readonly Internal.UnifiedLeaderboard s_lb2_8 = new Internal.UnifiedLeaderboard("lb2_8", "LEADERBOARD_ID_LB2_8");
		private static readonly Internal.UnifiedLeaderboard s_lb2_9 = new Internal.UnifiedLeaderboard("lb2_9", "LEADERBOARD_ID_LB2_9");
		private static readonly Internal.UnifiedLeaderboard s_lb2_10 = new Internal.UnifiedLeaderboard("lb2_10", "LEADERBOARD_ID_LB2_10");
		private static readonly Internal.UnifiedLeaderboard s_lb2_11 = new Internal.UnifiedLeaderboard("lb2_11", "LEADERBOARD_ID_LB2_11");
		private static readonly Internal.UnifiedLeaderboard s_lb2_12 = new Internal.UnifiedLeaderboard("lb2_12", "LEADERBOARD_ID_LB2_12");
		private static readonly Internal.UnifiedLeaderboard s_lb2_13 = new Internal.UnifiedLeaderboard("lb2_13", "LEADERBOARD_ID_LB2_13");
		private static readonly Internal.UnifiedLeaderboard s_lb2_14 = new Internal.UnifiedLeaderboard("lb2_14", "LEADERBOARD_ID_LB2_14");
		private static readonly Internal.UnifiedLeaderboard s_lb2_15 = new Internal.UnifiedLeaderboard("lb2_15", "LEADERBOARD_ID_LB2_15");
		private static readonly Internal.UnifiedLeaderboard s_lb2_16 = new Internal.UnifiedLeaderboard("lb2_16", "LEADERBOARD_ID_LB2_16");
		private static readonly Internal.UnifiedLeaderboard s_lb2_17 = new Internal.UnifiedLeaderboard("lb2_17", "LEADERBOARD_ID_LB2_17");
		private static readonly Internal.UnifiedLeaderboard s_lb2_18 = new Internal.UnifiedLeaderboard("lb2_18", "LEADERBOARD_ID_LB2_18");
		private static readonly Internal.UnifiedLeaderboard s_lb2_19 = new Internal.UnifiedLeaderboard("lb2_19", "LEADERBOARD_ID_LB2_19");
		private static readonly Internal.UnifiedLeaderboard s_lb2_20 = new Internal.UnifiedLeaderboard("lb2_20", "LEADERBOARD_ID_LB2_20");
		private static readonly Internal.UnifiedLeaderboard s_lb2_21 = new Internal.UnifiedLeaderboard("lb2_21", "LEADERBOARD_ID_LB2_21");
		private static readonly Internal.UnifiedLeaderboard s_lb2_22 = new Internal.UnifiedLeaderboard("lb2_22", "LEADERBOARD_ID_LB2_22");
		private static readonly Internal.UnifiedLeaderboard s_lb2_23 = new Internal.UnifiedLeaderboard("lb2_23", "LEADERBOARD_ID_LB2_23");
		/// <summary>
		/// Last field of series 2, which also stops at 24.
		/// </summary>
		private static readonly Internal.UnifiedLeaderboard s_lb2_24 = new Internal.UnifiedLeaderboard("lb2_24", "LEADERBOARD_ID_LB2_24");
		/// <summary>
		/// Series for board 3, numbered 1 to 24 like series 1 and 2.
		/// </summary>
		private static readonly Internal.UnifiedLeaderboard s_lb3_1 = new Internal.UnifiedLeaderboard("lb3_1", "LEADERBOARD_ID_LB3_1");
		private static readonly Internal.UnifiedLeaderboard s_lb3_2 = new Internal.UnifiedLeaderboard("lb3_2", "LEADERBOARD_ID_LB3_2");
		private static readonly Internal.UnifiedLeaderboard s_lb3_3 = new Internal.UnifiedLeaderboard("lb3_3", "LEADERBOARD_ID_LB3_3");
		private static readonly Internal.UnifiedLeaderboard s_lb3_4 = new Internal.UnifiedLeaderboard("lb3_4", "LEADERBOARD_ID_LB3_4");
		private static readonly Internal.UnifiedLeaderboard s_lb3_5 = new Internal.UnifiedLeaderboard("lb3_5", "LEADERBOARD_ID_LB3_5");
		private static readonly Internal.UnifiedLeaderboard s_lb3_6 = new Internal.UnifiedLeaderboard("lb3_6", "LEADERBOARD_ID_LB3_6");
		private static readonly Internal.UnifiedLeaderboard s_lb3_7 = new Internal.UnifiedLeaderboard("lb3_7", "LEADERBOARD_ID_LB3_7");
		private static readonly Internal.UnifiedLeaderboard s_lb3_8 = new Internal.UnifiedLeaderboard("lb3_8", "LEADERBOARD_ID_LB3_8");
		private static readonly Internal.UnifiedLeaderboard s_lb3_9 = new Internal.UnifiedLeaderboard("lb3_9", "LEADERBOARD_ID_LB3_9");
		private static readonly Internal.UnifiedLeaderboard s_lb3_10 = new Internal.UnifiedLeaderboard("lb3_10", "LEADERBOARD_ID_LB3_10");
		private static readonly Internal.UnifiedLeaderboard s_lb3_11 = new Internal.UnifiedLeaderboard("lb3_11", "LEADERBOARD_ID_LB3_11");
		private static readonly Internal.UnifiedLeaderboard s_lb3_12 = new Internal.UnifiedLeaderboard("lb3_12", "LEADERBOARD_ID_LB3_12");
		private static readonly Internal.UnifiedLeaderboard s_lb3_13 = new Internal.UnifiedLeaderboard("lb3_13", "LEADERBOARD_ID_LB3_13");
		private static readonly Internal.UnifiedLeaderboard s_lb3_14 = new Internal.UnifiedLeaderboard("lb3_14", "LEADERBOARD_ID_LB3_14");
		private static readonly Internal.UnifiedLeaderboard s_lb3_15 = new Internal.UnifiedLeaderboard("lb3_15", "LEADERBOARD_ID_LB3_15");
		private static readonly Internal.UnifiedLeaderboard s_lb3_16 = new Internal.UnifiedLeaderboard("lb3_16", "LEADERBOARD_ID_LB3_16");
		private static readonly Internal.UnifiedLeaderboard s_lb3_17 = new Internal.UnifiedLeaderboard("lb3_17", "LEADERBOARD_ID_LB3_17");
		private static readonly Internal.UnifiedLeaderboard s_lb3_18 = new Internal.UnifiedLeaderboard("lb3_18", "LEADERBOARD_ID_LB3_18");
		private static readonly Internal.UnifiedLeaderboard s_lb3_19 = new Internal.UnifiedLeaderboard("lb3_19", "LEADERBOARD_ID_LB3_19");
		private static readonly Internal.UnifiedLeaderboard s_lb3_20 = new Internal.UnifiedLeaderboard("lb3_20", "LEADERBOARD_ID_LB3_20");
		private static readonly Internal.UnifiedLeaderboard s_lb3_21 = new Internal.UnifiedLeaderboard("lb3_21", "LEADERBOARD_ID_LB3_21");
		private static readonly Internal.UnifiedLeaderboard s_lb3_22 = new Internal.UnifiedLeaderboard("lb3_22", "LEADERBOARD_ID_LB3_22");
		private static readonly Internal.UnifiedLeaderboard s_lb3_23 = new Internal.UnifiedLeaderboard("lb3_23", "LEADERBOARD_ID_LB3_23");
		/// <summary>
		/// Last field of series 3 at 24, matching the two series before it.
		/// </summary>
		private static readonly Internal.UnifiedLeaderboard s_lb3_24 = new Internal.UnifiedLeaderboard("lb3_24", "LEADERBOARD_ID_LB3_24");
		/// <summary>
		/// Series for board 4. Unlike the three series before it, this one runs from 1 to 25, so
		/// code that walks the series by number cannot assume 24 entries in each. lb4_25 exists,
		/// while lb1_25, lb2_25 and lb3_25 do not.
		/// </summary>
		private static readonly Internal.UnifiedLeaderboard s_lb4_1 = new Internal.UnifiedLeaderboard("lb4_1", "LEADERBOARD_ID_LB4_1");
		private static readonly Internal.UnifiedLeaderboard s_lb4_2 = new Internal.UnifiedLeaderboard("lb4_2", "LEADERBOARD_ID_LB4_2");
		private static readonly Internal.UnifiedLeaderboard s_lb4_3 = new Internal.UnifiedLeaderboard("lb4_3", "LEADERBOARD_ID_LB4_3");
		private static readonly Internal.UnifiedLeaderboard s_lb4_4 = new Internal.UnifiedLeaderboard("lb4_4", "LEADERBOARD_ID_LB4_4");
		private static readonly Internal.UnifiedLeaderboard s_lb4_5 = new Internal.UnifiedLeaderboard("lb4_5", "LEADERBOARD_ID_LB4_5");
		private static readonly Internal.UnifiedLeaderboard s_lb4_6 = new Internal.UnifiedLeaderboard("lb4_6", "LEADERBOARD_ID_LB4_6");
		private static readonly Internal.UnifiedLeaderboard s_lb4_7 = new Internal.UnifiedLeaderboard("lb4_7", "LEADERBOARD_ID_LB4_7");
		private static readonly Internal.UnifiedLeaderboard s_lb4_8 = new Internal.UnifiedLeaderboard("lb4_8", "LEADERBOARD_ID_LB4_8");
		private static readonly Internal.UnifiedLeaderboard s_lb4_9 = new Internal.UnifiedLeaderboard("lb4_9", "LEADERBOARD_ID_LB4_9");
		private static readonly Internal.UnifiedLeaderboard s_lb4_10 = new Internal.UnifiedLeaderboard("lb4_10", "LEADERBOARD_ID_LB4_10");
		private static readonly Internal.UnifiedLeaderboard s_lb4_11 = new Internal.UnifiedLeaderboard("lb4_11", "LEADERBOARD_ID_LB4_11");
		private static readonly Internal.UnifiedLeaderboard s_lb4_12 = new Internal.UnifiedLeaderboard("lb4_12", "LEADERBOARD_ID_LB4_12");
		private static readonly Internal.UnifiedLeaderboard s_lb4_13 = new Internal.UnifiedLeaderboard("lb4_13", "LEADERBOARD_ID_LB4_13");
		private static readonly Internal.UnifiedLeaderboard s_lb4_14 = new Internal.UnifiedLeaderboard("lb4_14", "LEADERBOARD_ID_LB4_14");
		private static readonly Internal.UnifiedLeaderboard s_lb4_15 = new Internal.UnifiedLeaderboard("lb4_15", "LEADERBOARD_ID_LB4_15");
		private static readonly Internal.UnifiedLeaderboard s_lb4_16 = new Internal.UnifiedLeaderboard("lb4_16", "LEADERBOARD_ID_LB4_16");
		private static readonly Internal.UnifiedLeaderboard s_lb4_17 = new Internal.UnifiedLeaderboard("lb4_17", "LEADERBOARD_ID_LB4_17");
		private static readonly Internal.UnifiedLeaderboard s_lb4_18 = new Internal.UnifiedLeaderboard("lb4_18", "LEADERBOARD_ID_LB4_18");
		private static readonly Internal.UnifiedLeaderboard s_lb4_19 = new Internal.UnifiedLeaderboard("lb4_19", "LEADERBOARD_ID_LB4_19");
		private static readonly Internal.UnifiedLeaderboard s_lb4_20 = new Internal.UnifiedLeaderboard("lb4_20", "LEADERBOARD_ID_LB4_20");
		private static readonly Internal.UnifiedLeaderboard s_lb4_21 = new Internal.UnifiedLeaderboard("lb4_21", "LEADERBOARD_ID_LB4_21");
		private static readonly Internal.UnifiedLeaderboard s_lb4_22 = new Internal.UnifiedLeaderboard("lb4_22", "LEADERBOARD_ID_LB4_22");
		private static readonly Internal.UnifiedLeaderboard s_lb4_23 = new Internal.UnifiedLeaderboard("lb4_23", "LEADERBOARD_ID_LB4_23");
		private static readonly Internal.UnifiedLeaderboard s_lb4_24 = new Internal.UnifiedLeaderboard("lb4_24", "LEADERBOARD_ID_LB4_24");
		/// <summary>
		/// Last field in the list and the only twenty-fifth entry of any series. With it the class
		/// holds 103 fields in all: two standalone boards, four numbered boards, three series of 24
		/// and one of 25.
		/// </summary>
		private static readonly Internal.UnifiedLeaderboard s_lb4_25 = new Internal.UnifiedLeaderboard("lb4_25", "LEADERBOARD_ID_LB4_25");
		/// <summary>
		/// Each property below only returns its matching field. Reading one never builds a new
		/// object; its only extra cost is on the first read, which may trigger type initialization.
		/// It never returns null once initialization succeeds, because every field is assigned a
		/// newly constructed object. Property names match the field names without the s_ prefix and
		/// also match the first constructor string, so lbtotalscores returns the board built from
		/// "lbtotalscores".
		/// </summary>
		public static Internal.UnifiedLeaderboard lbtotalscores
		{
			// There is only a getter, so other code can read which board a name refers to but can
			// never point the name at a different object.
			get { return s_lbtotalscores; }
		}

		/// <summary>
		/// Returns the second standalone board. Two reads give the same reference, so comparing
		/// them with == yields true.
		/// </summary>
		public static Internal.UnifiedLeaderboard lboverall
		{
			get { return s_lboverall; }
		}

		/// <summary>
		/// The numbered boards lb1 to lb4 start here, in the same order as their fields.
		/// </summary>
		public static Internal.UnifiedLeaderboard lb1
		{
			get { return s_lb1; }
		}

		public static Internal.UnifiedLeaderboard lb2
		{
			get { return s_lb2; }
		}

		public static Internal.UnifiedLeaderboard lb3
		{
			get { return s_lb3; }
		}

		public static Internal.UnifiedLeaderboard lb4
		{
			get { return s_lb4; }
		}

		/// <summary>
		/// Accessors for series 1 follow. There is no indexer or array, so a caller that picks a
		/// board from two numbers must name the property directly or map the numbers itself; for
		/// example, a switch could turn the pair (1, 5) into lb1_5.
		/// </summary>
		public static Internal.UnifiedLeaderboard lb1_1
		{
			get { return s_lb1_1; }
		}

		public static Internal.UnifiedLeaderboard lb1_2
		{
			get { return s_lb1_2; }
		}

		public static Internal.UnifiedLeaderboard lb1_3
		{
			get { return s_lb1_3; }
		}

		public static Internal.UnifiedLeaderboard lb1_4
		{
			get { return s_lb1_4; }
		}

		public static Internal.UnifiedLeaderboard lb1_5
		{
			get { return s_lb1_5; }
		}

		public static Internal.UnifiedLeaderboard lb1_6
		{
			get { return s_lb1_6; }
		}

		public static Internal.UnifiedLeaderboard lb1_7
		{
			get { return s_lb1_7; }
		}

		public static Internal.UnifiedLeaderboard lb1_8
		{
			get { return s_lb1_8; }
		}

		public static Internal.UnifiedLeaderboard lb1_9
		{
			get { return s_lb1_9; }
		}

		public static Internal.UnifiedLeaderboard lb1_10
		{
			get { return s_lb1_10; }
		}

		public static Internal.UnifiedLeaderboard lb1_11
		{
			get { return s_lb1_11; }
		}

		public static Internal.UnifiedLeaderboard lb1_12
		{
			get { return s_lb1_12; }
		}

		public static Internal.UnifiedLeaderboard lb1_13
		{
			get { return s_lb1_13; }
		}

		public static Internal.UnifiedLeaderboard lb1_14
		{
			get { return s_lb1_14; }
		}

		public static Internal.UnifiedLeaderboard lb1_15
		{
			get { return s_lb1_15; }
		}

		public static Internal.UnifiedLeaderboard lb1_16
		{
			get { return s_lb1_16; }
		}

		public static Internal.UnifiedLeaderboard lb1_17
		{
			get { return s_lb1_17; }
		}

		public static Internal.UnifiedLeaderboard lb1_18
		{
			get { return s_lb1_18; }
		}

		public static Internal.UnifiedLeaderboard lb1_19
		{
			get { return s_lb1_19; }
		}

		public static Internal.UnifiedLeaderboard lb1_20
		{
			get { return s_lb1_20; }
		}

		public static Internal.UnifiedLeaderboard lb1_21
		{
			get { return s_lb1_21; }
		}

		public static Internal.UnifiedLeaderboard lb1_22
		{
			get { return s_lb1_22; }
		}

		public static Internal.UnifiedLeaderboard lb1_23
		{
			get { return s_lb1_23; }
		}

		/// <summary>
		/// Last accessor of series 1. A request for a position above 24 in this series has no
		/// property to land on.
		/// </summary>
		public static Internal.UnifiedLeaderboard lb1_24
		{
			get { return s_lb1_24; }
		}

		/// <summary>
		/// Accessors for series 2, from lb2_1 to lb2_24, each returning the field of the same name.
		/// </summary>
		public static Internal.UnifiedLeaderboard lb2_1
		{
			get { return s_lb2_1; }
		}

		public static Internal.UnifiedLeaderboard lb2_2
		{
			get { return s_lb2_2; }
		}

		public static Internal.UnifiedLeaderboard lb2_3
		{
			get { return s_lb2_3; }
		}

		public static Internal.UnifiedLeaderboard lb2_4
		{
			get { return s_lb2_4; }
		}

		public static Internal.UnifiedLeaderboard lb2_5
		{
			get { return s_lb2_5; }
		}

		public static Internal.UnifiedLeaderboard lb2_6
		{
			get { return s_lb2_6; }
		}

		public static Internal.UnifiedLeaderboard lb2_7
		{
			get { return s_lb2_7; }
		}

		public static Internal.UnifiedLeaderboard lb2_8
		{
			get { return s_lb2_8; }
		}

		public static Internal.UnifiedLeaderboard lb2_9
		{
			get { return s_lb2_9; }
		}

		public static Internal.UnifiedLeaderboard lb2_10
		{
			get { return s_lb2_10; }
		}

		public static Internal.UnifiedLeaderboard lb2_11
		{
			get { return s_lb2_11; }
		}

		public static Internal.UnifiedLeaderboard lb2_12
		{
			get { return s_lb2_12; }
		}

		public static Internal.UnifiedLeaderboard lb2_13
		{
			get { return s_lb2_13; }
		}

		public static Internal.UnifiedLeaderboard lb2_14
		{
			get { return s_lb2_14; }
		}

		public static Internal.UnifiedLeaderboard lb2_15
		{
			get { return s_lb2_15; }
		}

		public static Internal.UnifiedLeaderboard lb2_16
		{
			get { return s_lb2_16; }
		}

		public static Internal.UnifiedLeaderboard lb2_17
		{
			get { return s_lb2_17; }
		}

		public static Internal.UnifiedLeaderboard lb2_18
		{
			get { return s_lb2_18; }
		}

		public static Internal.UnifiedLeaderboard lb2_19
		{
			get { return s_lb2_19; }
		}

		public static Internal.UnifiedLeaderboard lb2_20
		{
			get { return s_lb2_20; }
		}

		public static Internal.UnifiedLeaderboard lb2_21
		{
			get { return s_lb2_21; }
		}

		public static Internal.UnifiedLeaderboard lb2_22
		{
			get { return s_lb2_22; }
		}

		public static Internal.UnifiedLeaderboard lb2_23
		{
			get { return s_lb2_23; }
		}

		public static Internal.UnifiedLeaderboard lb2_24
		{
			get { return s_lb2_24; }
		}

		/// <summary>
		/// Accessors for series 3, from lb3_1 to lb3_24, again one property per field with no
		/// shared lookup.
		/// </summary>
		public static Internal.UnifiedLeaderboard lb3_1
		{
			get { return s_lb3_1; }
		}

		public static Internal.UnifiedLeaderboard lb3_2
		{
			get { return s_lb3_2; }
		}

		public static Internal.UnifiedLeaderboard lb3_3
		{
			get { return s_lb3_3; }
		}

		public static Internal.UnifiedLeaderboard lb3_4
		{
			get { return s_lb3_4; }
		}

		public static Internal.UnifiedLeaderboard lb3_5
		{
			get { return s_lb3_5; }
		}

		public static Internal.UnifiedLeaderboard lb3_6
		{
			get { return s_lb3_6; }
		}

		public static Internal.UnifiedLeaderboard lb3_7
		{
			get { return s_lb3_7; }
		}

		public static Internal.UnifiedLeaderboard lb3_8
		{
			get { return s_lb3_8; }
		}

		public static Internal.UnifiedLeaderboard lb3_9
		{
			get { return s_lb3_9; }
		}

		public static Internal.UnifiedLeaderboard lb3_10
		{
			get { return s_lb3_10; }
		}

		public static Internal.UnifiedLeaderboard lb3_11
		{
			get { return s_lb3_11; }
		}

		public static Internal.UnifiedLeaderboard lb3_12
		{
			get { return s_lb3_12; }
		}

		public static Internal.UnifiedLeaderboard lb3_13
		{
			get { return s_lb3_13; }
		}

		public static Internal.UnifiedLeaderboard lb3_14
		{
			get { return s_lb3_14; }
		}

		public static Internal.UnifiedLeaderboard lb3_15
		{
			get { return s_lb3_15; }
		}

		public static Internal.UnifiedLeaderboard lb3_16
		{
			get { return s_lb3_16; }
		}

		public static Internal.UnifiedLeaderboard lb3_17
		{
			get { return s_lb3_17; }
		}

		public static Internal.UnifiedLeaderboard lb3_18
		{
			get { return s_lb3_18; }
		}

		public static Internal.UnifiedLeaderboard lb3_19
		{
			get { return s_lb3_19; }
		}

		public static Internal.UnifiedLeaderboard lb3_20
		{
			get { return s_lb3_20; }
		}

		public static Internal.UnifiedLeaderboard lb3_21
		{
			get { return s_lb3_21; }
		}

		public static Internal.UnifiedLeaderboard lb3_22
		{
			get { return s_lb3_22; }
		}

		public static Internal.UnifiedLeaderboard lb3_23
		{
			get { return s_lb3_23; }
		}

		public static Internal.UnifiedLeaderboard lb3_24
		{
			get { return s_lb3_24; }
		}

		/// <summary>
		/// Accessors for series 4, which, unlike the others, run to lb4_25.
		/// </summary>
		public static Internal.UnifiedLeaderboard lb4_1
		{
			get { return s_lb4_1; }
		}

		public static Internal.UnifiedLeaderboard lb4_2
		{
			get { return s_lb4_2; }
		}

		public static Internal.UnifiedLeaderboard lb4_3
		{
			get { return s_lb4_3; }
		}

		public static Internal.UnifiedLeaderboard lb4_4
		{
			get { return s_lb4_4; }
		}

		public static Internal.UnifiedLeaderboard lb4_5
		{
			get { return s_lb4_5; }
		}

		public static Internal.UnifiedLeaderboard lb4_6
		{
			get { return s_lb4_6; }
		}

		public static Internal.UnifiedLeaderboard lb4_7
		{
			get { return s_lb4_7; }
		}

		public static Internal.UnifiedLeaderboard lb4_8
		{
			get { return s_lb4_8; }
		}

		public static Internal.UnifiedLeaderboard lb4_9
		{
			get { return s_lb4_9; }
		}

		public static Internal.UnifiedLeaderboard lb4_10
		{
			get { return s_lb4_10; }
		}

		public static Internal.UnifiedLeaderboard lb4_11
		{
			get { return s_lb4_11; }
		}

		public static Internal.UnifiedLeaderboard lb4_12
		{
			get { return s_lb4_12; }
		}

		public static Internal.UnifiedLeaderboard lb4_13
		{
			get { return s_lb4_13; }
		}

		public static Internal.UnifiedLeaderboard lb4_14
		{
			get { return s_lb4_14; }
		}

		public static Internal.UnifiedLeaderboard lb4_15
		{
			get { return s_lb4_15; }
		}

		public static Internal.UnifiedLeaderboard lb4_16
		{
			get { return s_lb4_16; }
		}

		public static Internal.UnifiedLeaderboard lb4_17
		{
			get { return s_lb4_17; }
		}

		public static Internal.UnifiedLeaderboard lb4_18
		{
			get { return s_lb4_18; }
		}

		public static Internal.UnifiedLeaderboard lb4_19
		{
			get { return s_lb4_19; }
		}

		public static Internal.UnifiedLeaderboard lb4_20
		{
			get { return s_lb4_20; }
		}

		public static Internal.UnifiedLeaderboard lb4_21
		{
			get { return s_lb4_21; }
		}

		public static Internal.UnifiedLeaderboard lb4_22
		{
			get { return s_lb4_22; }
		}

		public static Internal.UnifiedLeaderboard lb4_23
		{
			get { return s_lb4_23; }
		}

		public static Internal.UnifiedLeaderboard lb4_24
		{
			get { return s_lb4_24; }
		}

		/// <summary>
		/// Last accessor. Adding a board needs two things: a field above, with its two strings
		/// following the naming rule, and a property like this one. A field without a property
		/// stays private and cannot be reached from outside the class.
		/// </summary>
		public static Internal.UnifiedLeaderboard lb4_25
		{
			get { return s_lb4_25; }
		}

	}
}
