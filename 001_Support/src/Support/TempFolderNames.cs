/*
 * Holds the fixed name of the temporary folder as a compile-time constant.
 */
namespace Support
{
	class TempFolderNames
	{
		public const string TempFolderName = "temp";
	}
}
