/*
 * Builds a one-line summary of the IPv4 addresses on network interfaces that are up and not
 * loopback, and logs details of every interface along the way.
 */
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Collections.Generic;
using Support;

namespace App.Catalog
{
    class NetworkInfoReporter
    {
        /// <summary>
        /// Each address adds its text and the interface type between fixed resource strings, with a
        /// separator before every entry but the first. Interfaces that are down, loopback or
        /// without IPv4 are still logged, under a different title and with an empty address list.
        /// If none qualify, the result is an empty string.
        /// </summary>
        public string GetActiveIPv4Addresses()
        {
			string result = "";
			foreach (NetworkInterface neti in NetworkInterface.GetAllNetworkInterfaces())
			{
				bool hasAddress = false;
				List<string> addresses = new List<string>();
				if (neti.OperationalStatus == OperationalStatus.Up && neti.NetworkInterfaceType != NetworkInterfaceType.Loopback)
				{
					foreach (UnicastIPAddressInformation ip in neti.GetIPProperties().UnicastAddresses)
					{
						if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
						{
							if (result != "")
							{
								result += ResourceStrings.Get(35217);
							}
							result += ip.Address.ToString() + ResourceStrings.Get(36185) + neti.NetworkInterfaceType.ToString() + ResourceStrings.Get(36198);
							hasAddress = true;
							addresses.Add(ip.Address.ToString());
						}
					}
				}
				if (hasAddress)
				{
					LogInterface(ResourceStrings.Get(125427), neti, addresses);
				}
				else
				{
					LogInterface(ResourceStrings.Get(125215), neti, addresses);
				}
			}
			return result;
        }

		/// <summary>
		/// Writes the title, then name, description, status, type, multicast support and the joined
		/// addresses, each behind a fixed label, and ends with a blank line.
		/// </summary>
		private void LogInterface(string title, NetworkInterface networkInterface, IList<string> addresses)
		{
			LogWriter.Current.WriteLine(title);
			LogWriter.Current.WriteLine(ResourceStrings.Get(125236) + networkInterface.Name);
			LogWriter.Current.WriteLine(ResourceStrings.Get(125241) + networkInterface.Description);
			LogWriter.Current.WriteLine(ResourceStrings.Get(125271) + networkInterface.OperationalStatus.ToString());
			LogWriter.Current.WriteLine(ResourceStrings.Get(125294) + networkInterface.NetworkInterfaceType.ToString());
			LogWriter.Current.WriteLine(ResourceStrings.Get(125057) + networkInterface.SupportsMulticast.ToString());
			LogWriter.Current.WriteLine(ResourceStrings.Get(125080) + string.Join(ResourceStrings.Get(34402), addresses));
			LogWriter.Current.WriteBlankLine();
		}
    }
}
