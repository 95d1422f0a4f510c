/*
 * Formats the running OS platform, major and minor version, build and service pack into two
 * strings that differ only in the fixed resource strings placed between the fields.
 */
using System;

namespace App.Catalog
{
    class SystemInfo : IDisplayInfo
    {
        /// <summary>
        /// ServicePack is an empty string when no service pack is installed, so the text can end
        /// with its last label.
        /// </summary>
        public string PlatformVersionText
        {
            get
            {
                return ResourceStrings.Get(126527) + Environment.OSVersion.Platform.ToString() +
                    ResourceStrings.Get(126521) + Environment.OSVersion.Version.Major.ToString() +
                    ResourceStrings.Get(33277) + Environment.OSVersion.Version.Minor.ToString() +
                    ResourceStrings.Get(126542) + Environment.OSVersion.Version.Build.ToString() +
                    ResourceStrings.Get(126549) + Environment.OSVersion.ServicePack;
            }
        }

        public string PlatformVersionLabel
        {
            get
            {
                return ResourceStrings.Get(126566) + Environment.OSVersion.Platform.ToString() +
                    ResourceStrings.Get(126572) + Environment.OSVersion.Version.Major.ToString() +
                    ResourceStrings.Get(33277) + Environment.OSVersion.Version.Minor.ToString() +
                    ResourceStrings.Get(126577) + Environment.OSVersion.Version.Build.ToString() +
                    ResourceStrings.Get(126584) + Environment.OSVersion.ServicePack;
            }
        }
    }
}
