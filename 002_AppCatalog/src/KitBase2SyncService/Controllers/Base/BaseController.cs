/*
 * Gives Web API controllers a helper for plain-text UTF-8 responses and a way to find the sync
 * session named by the request's syncsession header. A bad or missing header becomes a 400
 * response and an unknown session becomes 403.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web.Http;
using System.Collections.Generic;
using System.Text;

namespace KitBase2SyncService.Controllers.Base
{
	public abstract class BaseController : ApiController
	{
		protected HttpResponseMessage GetStringResponse(string s)
		{
			try
			{
				return new HttpResponseMessage()
				{
					Content = new StringContent(s, Encoding.UTF8, "text/plain")
				};
			}
			catch(Exception e)
			{
				Support.LogWriter.Current.LogException(e);
				throw;
			}
		}

		/// <summary>
		/// The header is parsed and the session looked up again on every access.
		/// SessionNotFoundException is turned into 403 Forbidden.
		/// </summary>
		protected App.Catalog.SyncSession RequestSyncSession
		{
			get
			{
				try
				{
					return App.Catalog.ServerHost.Instance.Sessions.GetSession(RequestSyncSessionId);
				}
				catch (App.Catalog.SessionNotFoundException)
				{
                    throw new HttpResponseException(HttpStatusCode.Forbidden);
				}
			}
		}

		/// <summary>
		/// GetValues throws when the header is absent, which is logged and becomes BadRequest.
		/// Exactly one parseable GUID is returned. For example, two header values fail on the
		/// second pass, because result already holds the first.
		/// </summary>
		protected Guid RequestSyncSessionId
		{
			get
			{
				Guid result = Guid.Empty;
				IEnumerable<string> header;
                try
				{
                    header = Request.Headers.GetValues("syncsession");
				}
				catch(Exception)
				{
					Support.LogWriter.Current.Write("Request did not contain sync session id");
                    throw new HttpResponseException(HttpStatusCode.BadRequest);

                }
				foreach (string item in header)
				{
					if (result != Guid.Empty)
					{
						Support.LogWriter.Current.Write("Request contained multiple sync session id's");
                        throw new HttpResponseException(HttpStatusCode.BadRequest);
					}
					else if (!Guid.TryParse(item, out result))
					{
						Support.LogWriter.Current.Write("Request contained non-GUID sync session id's");
                        throw new HttpResponseException(HttpStatusCode.BadRequest);

                    }
                }
				return result;
			}
		}
	}
}
