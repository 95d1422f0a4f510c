using System;
using System.Data.Common;

using CymeNex.Database;

namespace CymeNex.Sync.Web.Server
{
	/// <summary>
	/// A selection of a database to return in the list
	/// </summary>
	public interface IServerDatabase
	{
		/// <summary>
		/// The unique ID of the database
		/// </summary>
		Guid DatabaseId { get; }

		/// <summary>
		/// The displayable name of the database
		/// </summary>
		string Name { get; }
	}
}
