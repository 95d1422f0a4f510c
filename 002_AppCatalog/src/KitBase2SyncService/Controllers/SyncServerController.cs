/*
 * Reports the identity of the first database held by the session manager: its id as 32 hex digits
 * without hyphens (format "N"), and its name, both as plain text. Neither action reads the
 * syncsession header, and errors are logged and rethrown.
 */
using System;
using System.Net.Http;
using System.Web.Http;

using App.Catalog;
using Support;

namespace KitBase2SyncService.Controllers
{
	[RoutePrefix("api/syncserver")]
	public class SyncServerController : KitBase2SyncService.Controllers.Base.BaseController
	{
		[ActionName("getdatabaseid"), HttpGet]
		public HttpResponseMessage GetDatabaseIdResponse()
		{
			try
			{
				Guid databaseId = ServerHost.Instance.Sessions.Databases[0].DatabaseId;
				return GetStringResponse(databaseId.ToString("N"));
			}
			catch (Exception e)
			{
				LogWriter.Current.LogException(e);
				throw;
			}
		}

		[HttpGet, ActionName("getdatabasename")]
		public HttpResponseMessage GetDatabaseNameResponse()
		{
			try
			{
				string databaseName = ServerHost.Instance.Sessions.Databases[0].Name;
				return GetStringResponse(databaseName);
			}
			catch (Exception e)
			{
				LogWriter.Current.LogException(e);
				throw;
			}
		}
	}
}
