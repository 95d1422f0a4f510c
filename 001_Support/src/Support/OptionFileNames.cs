using System.IO;

using CymeNex;
using CymeNex.ApplicationSettings;

namespace Support
{
	/// <summary>
	/// File naming conventions used in storing application settings.
	/// </summary>
	internal class OptionFileNames
	{
		/// <summary>
		/// Usual name of a file in which configuration information is stored.
		/// </summary>
		public const string ExtensionWithoutDot = "kb2cfg";

		/// <summary>
		/// Extension used by configuration files.
		/// </summary>
		public const string Extension = ".kb2cfg";

		/// <summary>
		/// Name of file in which recent databases are storesd.
		/// </summary>
		public const string RecentFileName = "recent.kb2cfg";

		/// <summary>
		/// Name of file in which options are stored.
		/// </summary>
		public const string OptionsFileName = "options.kb2cfg";

		/// <summary>
		/// Name of file in which mobile version options are stored.
		/// </summary>
		public const string MobileOptionsFileName = "optionsmobile.kb2cfg";
	}
}
