using System;

namespace Support
{
	/// <summary>
	/// Provides information about the operating system of the local device.
	/// </summary>
	internal class OperatingSystemInfo : IPathConfiguration
	{
		/// <summary>
		/// Gets a string that describes the platform that this process is running on.
		/// </summary>
		public string OperatingSystemDescription
		{
			// Joins platform, major, minor and build numbers and service pack with string-table
			// separators; the service pack may be empty.
			get
			{
				return StringTable.GetString(112604) + Environment.OSVersion.Platform.ToString() + StringTable.GetString(112582) +
				       Environment.OSVersion.Version.Major.ToString() + StringTable.GetString(7013) +
				       Environment.OSVersion.Version.Minor.ToString() + StringTable.GetString(112587) +
				       Environment.OSVersion.Version.Build.ToString() + StringTable.GetString(112626) + Environment.OSVersion.ServicePack;
			}
		}

		/// <summary>
		/// Gets a string that describes the platform that this process is running on.
		/// </summary>
		public string OperatingSystemDetails
		{
			// Same values as OperatingSystemDescription but with different separators from the
			// string table.
			get
			{
				return StringTable.GetString(112611) + Environment.OSVersion.Platform.ToString() + StringTable.GetString(112617) +
				       Environment.OSVersion.Version.Major.ToString() + StringTable.GetString(7013) +
				       Environment.OSVersion.Version.Minor.ToString() + StringTable.GetString(112542) +
				       Environment.OSVersion.Version.Build.ToString() + StringTable.GetString(112517) + Environment.OSVersion.ServicePack;
			}
		}
	}
}
