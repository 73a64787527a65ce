/*
 * Declares an empty File class with only a parameterless constructor.
 */
namespace LegacySystem.IO
{
	using System.IO;

	public class File
	{

		public File ()
		{
		}
	}
}
