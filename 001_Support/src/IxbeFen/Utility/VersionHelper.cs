using System;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace IxbeFen.Utility
{
	#region VersionHelper

	public static class VersionHelper
	{
		#region VersionString

		/// <summary>
		/// Returns the version string from the assembly file properties dialog, e.g. if the file version is 2.3, this property will return "2.3"
		/// </summary>
		public static string VersionString
		{
			get
			{
                // The version is read from the file version attribute and not the assembly
                // version. It throws if the attribute is missing.
                return Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyFileVersionAttribute>().Version;
			}
		}
		#endregion

		#region MajorVersion

		/// <summary>
		/// Returns the major version from a version string, e.g. if the version V2.3.4, this will return "2", V2.3  will also return "2", V3 will also return "3", V11.7 will return "11"
		/// </summary>
		public static int MajorVersion
		{
			get
			{
				// The value is split on '.', so "2.3.4" gives 2. A part that is not numeric makes
				// int.Parse throw a FormatException.
				string strMajorVersion = strVersions[0];
				return int.Parse(strMajorVersion);
			}
		}
		#endregion

		#region MinorVersion

		/// <summary>
		/// Returns the minor version from a version string, e.g. if the version v=2.3.4, this will return "3", if the version is 2.3, this will return "3".
		/// </summary>
		public static int MinorVersion
		{
			get
			{
				// "2.3.4" gives 3. A version with no dot, such as "3", throws an
				// IndexOutOfRangeException here.
				string strMinorVersion = strVersions[1];
				return int.Parse(strMinorVersion);
			}
		}
		#endregion

		#region strVersions

		/// <summary>
		/// Returns the version numbers from the version string, e.g. for data version "2.92.4", the returned collection would contain "2", "92", and "4".
		/// </summary>
		private static string[] strVersions
		{
			get
			{
				// The version is re-read and re-split on every access; nothing is cached.
				return VersionString.Split('.');
			}
		}
		#endregion

	}
	#endregion
}
