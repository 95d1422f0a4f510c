/*
 * Serves the sync HTTP API. A client opens a session, receives its id, and sends that id in the
 * syncsession header on later calls, which RequestSyncSession resolves to that session's database.
 * Database text, attachments, settings, forms and views travel as strings or byte streams, and
 * text bodies are read by blocking on .Result. Every action logs any exception through LogWriter
 * and rethrows it, leaving the error response to Web API. Opening and closing sessions and
 * downloading the database are also written to the host log through Output.
 */
using System;
using System.IO;
using System.Text;
using System.Net.Http;
using System.Web.Http;
using System.Net;
using System.Net.Http.Headers;

using App.Catalog;
using Support;
using CymeNex.Sync.Web.Models;

namespace KitBase2SyncService.Controllers
{
	[RoutePrefix("api/sync")]
	public class SyncController : KitBase2SyncService.Controllers.Base.BaseController
	{
		private const int DownloadStreamBufferSize = 1048576;//1024 * 1024 bytes == 1 MB
		/// <summary>
		/// Passed to ReadAsMultipartAsync as the buffer size for writing uploaded attachments to
		/// disk.
		/// </summary>
		private const int UploadStreamBufferSize = 1048576;//1024 * 1024 bytes == 1 MB

		
		/// <summary>
		/// Needs no syncsession header, since it is the call that issues the id. A
		/// SyncSessionException from OpenSession comes back as a normal body with IsSuccessful
		/// false and the message, not as an HTTP error. Any other exception reaches the outer
		/// handler.
		/// </summary>
		[ActionName("opensyncsession"), HttpPost]
		public OpenSyncSessionResponse OpenSyncSession(OpenSyncSessionRequest request)
		{
			try
			{
				try
				{
					Guid syncSessionId = ServerHost.Instance.Sessions.OpenSession(request.ApplicationVersion, request.DatabaseId);
					var response = new OpenSyncSessionResponse();
					response.IsSuccessful = true;
					response.SyncSessionId = syncSessionId;
					Output("Sync Session Opened");
					return response;
				}
				catch(SyncSessionException e)
				{
					var errorResponse = new OpenSyncSessionResponse()
					{
						IsSuccessful = false,
						ErrorMessage = e.Message
					};
					Output("Sync Session Error: " + errorResponse.ErrorMessage);
					return errorResponse;
				}
			}
			catch (Exception e)
			{
				LogWriter.Current.LogException(e);
				throw;
			}
		}
		/// <summary>
		/// The id comes from the header, so a missing or bad header gives 400 before CloseSession
		/// runs.
		/// </summary>
		[HttpPost, ActionName("closesyncsession")]
		public void CloseSyncSession()
		{
			try
			{
				Guid syncSessionId = RequestSyncSessionId;
				ServerHost.Instance.Sessions.CloseSession(syncSessionId);
				Output("Sync Session Closed\n");
			}
			catch (Exception e)
			{
				LogWriter.Current.LogException(e);
				throw;
			}
		}

		
		/// <summary>
		/// The whole DatabaseText is encoded to UTF-8 in memory before sending, so memory use grows
		/// with the size of the database.
		/// </summary>
		[ActionName("downloaddatabase"), HttpGet]
		public HttpResponseMessage GetDatabaseDownloadResponseStream()
		{
			try
			{
				Output("Downloading database");
				MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(RequestSyncSession.Database.DatabaseText));
				HttpResponseMessage response = new HttpResponseMessage();
				response.Content = new StreamContent(ms, DownloadStreamBufferSize);
				response.Content.Headers.ContentType = new MediaTypeHeaderValue("text/plain");
				return response;
			}
			catch (Exception e)
			{
				LogWriter.Current.LogException(e);
				throw;
			}
		}
		

		/// <summary>
		/// The entire body is read as a string and handed to AddDatabaseLine in one call.
		/// </summary>
		[HttpPost, ActionName("postdatabaseline")]
		public HttpResponseMessage PostDatabaseLine()
		{
			try
			{
				string data = Request.Content.ReadAsStringAsync().Result;
				RequestSyncSession.Database.AddDatabaseLine(data);
				return new HttpResponseMessage(HttpStatusCode.OK);
			}
			catch (Exception e)
			{
				LogWriter.Current.LogException(e);
				throw;
			}
		}
		
		/// <summary>
		/// Existence checks answer with bool.ToString text, "True" or "False", as a plain-text
		/// body.
		/// </summary>
		[ActionName("doesattachmentexist"), HttpGet]
		public HttpResponseMessage GetDoesRowAttachmentExist([FromUri] Guid rowid, [FromUri] Guid rowattachmentid)
		{
			try
			{
				bool exists = RequestSyncSession.Database.RowAttachmentExists(rowid, rowattachmentid);
				return GetStringResponse(exists.ToString());
			}
			catch (Exception e)
			{
				LogWriter.Current.LogException(e);
				throw;
			}
		}

		

		[ActionName("downloadattachment"), HttpGet]
		public HttpResponseMessage GetRowAttachmentDownloadResponseStream([FromUri] Guid rowid, [FromUri] Guid rowattachmentid)
		{
			try
			{
				byte[] data;
				using (Stream attachmentFileInputStream = RequestSyncSession.Database.OpenRowAttachment(rowid, rowattachmentid))
				{
					// The buffer is sized from Length, which needs a stream that reports its
					// length. Calling ReadByte after the read detects a stream longer than its
					// reported Length and raises an error.
					data = new byte[attachmentFileInputStream.Length];
					attachmentFileInputStream.Read(data, 0, data.Length);
					if (attachmentFileInputStream.ReadByte() != -1)
					{
						throw new ApplicationException("Entire binary file was not read into buffer.");
					}
				}
				// The using block has already closed the attachment stream, so the response serves
				// the in-memory copy.
				MemoryStream ms = new MemoryStream(data);
				HttpResponseMessage response = new HttpResponseMessage();
				response.Content = new StreamContent(ms, DownloadStreamBufferSize);
				response.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
				return response;
			}
			catch (Exception e)
			{
				LogWriter.Current.LogException(e);
				throw;
			}
		}
		
		/// <summary>
		/// Multipart content is required; anything else gets 406 with a message. The upload is
		/// written straight to the attachment's own path and then marked ReadOnly and Archive.
		/// </summary>
		[HttpPost, ActionName("uploadattachment")]
		public HttpResponseMessage PostRowAttachmentFile([FromUri] Guid rowid, [FromUri] Guid rowattachmentid)
		{
			try
			{
				if (!Request.Content.IsMimeMultipartContent())
				{
					throw new HttpResponseException(Request.CreateResponse(HttpStatusCode.NotAcceptable, "Request is not properly formatted."));
				}

				string filename = RequestSyncSession.Database.GetRowAttachmentPath(rowid, rowattachmentid);
				// Clears the read-only attribute left by an earlier upload so the provider can
				// overwrite the file. A new attachment has nothing to clear.
				if (File.Exists(filename))
				{
					File.SetAttributes(filename, FileAttributes.Normal);
				}

				// The provider writes into the attachment's directory under its exact file name
				// instead of a generated one.
				FixedNameMultipartProvider attachmentFileStreamProvider = new FixedNameMultipartProvider(
					Path.GetDirectoryName(filename),
					Path.GetFileName(filename));

				// Wait blocks until the parts are written. A failure arrives wrapped in an
				// AggregateException and reaches the catch below.
				Request.Content.ReadAsMultipartAsync(attachmentFileStreamProvider, UploadStreamBufferSize).Wait();

				File.SetAttributes(filename, FileAttributes.ReadOnly | FileAttributes.Archive);
				return new HttpResponseMessage(HttpStatusCode.OK);
			}
			catch (Exception e)
			{
				LogWriter.Current.LogException(e);
				throw;
			}
		}

		

		/// <summary>
		/// Like the other exists checks, this returns "True" or "False".
		/// </summary>
		[ActionName("doesdatabasesettingsexist"), HttpGet]
		public HttpResponseMessage GetDoesDatabaseSettingsExist()
		{
			try
			{
				bool exists = RequestSyncSession.Database.DatabaseSettingsExist;
				return GetStringResponse(exists.ToString());
			}
			catch (Exception e)
			{
				LogWriter.Current.LogException(e);
				throw;
			}
		}

		[HttpGet, ActionName("getdatabasesettings")]
		public HttpResponseMessage GetDatabaseSettings()
		{
			try
			{
				// The settings string is passed through unchanged as a UTF-8 text/plain body.
				string settingsXml = RequestSyncSession.Database.GetDatabaseSettings();
				return GetStringResponse(settingsXml);
			}
			catch (Exception e)
			{
				LogWriter.Current.LogException(e);
				throw;
			}
		}

		[HttpPost, ActionName("setdatabasesettings")]
		public HttpResponseMessage PostDatabaseSettings()
		{
			try
			{
				// The raw body text is stored as the settings with no parsing here.
				string data = Request.Content.ReadAsStringAsync().Result;
				RequestSyncSession.Database.SetDatabaseSettings(data);
				return new HttpResponseMessage(HttpStatusCode.OK);
			}
			catch (Exception e)
			{
				LogWriter.Current.LogException(e);
				throw;
			}
		}

		

		[HttpGet, ActionName("doestablesettingsexist")]
		public HttpResponseMessage GetDoesTableSettingsExist([FromUri] Guid tableid)
		{
			try
			{
				bool exists = RequestSyncSession.Database.TableSettingsExist(tableid);
				return GetStringResponse(exists.ToString());
			}
			catch (Exception e)
			{
				LogWriter.Current.LogException(e);
				throw;
			}
		}

		[HttpGet, ActionName("gettablesettings")]
		public HttpResponseMessage GetTableSettings([FromUri] Guid tableid)
		{
			try
			{
				string settingsXml = RequestSyncSession.Database.GetTableSettings(tableid);
				return GetStringResponse(settingsXml);
			}
			catch (Exception e)
			{
				LogWriter.Current.LogException(e);
				throw;
			}
		}

		[HttpPost, ActionName("settablesettings")]
		public HttpResponseMessage PostTableSettings([FromUri] Guid tableid)
		{
			try
			{
				// The body is read fully before the session lookup, so a bad header is only
				// detected after the upload has been received.
				string data = Request.Content.ReadAsStringAsync().Result;
				RequestSyncSession.Database.SetTableSettings(tableid, data);
				return new HttpResponseMessage(HttpStatusCode.OK);
			}
			catch (Exception e)
			{
				LogWriter.Current.LogException(e);
				throw;
			}
		}

		

		[ActionName("doesformexist"), HttpGet]
		public HttpResponseMessage GetDoesFormExist([FromUri] Guid tableid)
		{
			try
			{
				bool exists = RequestSyncSession.Database.FormExists(tableid);
				return GetStringResponse(exists.ToString());
			}
			catch (Exception e)
			{
				LogWriter.Current.LogException(e);
				throw;
			}
		}

		[HttpGet, ActionName("getform")]
		public HttpResponseMessage GetForm([FromUri] Guid tableid)
		{
			try
			{
				string json = RequestSyncSession.Database.GetForm(tableid);
				return GetStringResponse(json);
			}
			catch (Exception e)
			{
				LogWriter.Current.LogException(e);
				throw;
			}
		}

		[HttpPost, ActionName("setform")]
		public HttpResponseMessage PostForm([FromUri] Guid tableid)
		{
			try
			{
				// The JSON text is forwarded as is, and the tableid from the query string selects
				// the form.
				string json = Request.Content.ReadAsStringAsync().Result;
				RequestSyncSession.Database.SetForm(tableid, json);
				return new HttpResponseMessage(HttpStatusCode.OK);
			}
			catch (Exception e)
			{
				LogWriter.Current.LogException(e);
				throw;
			}
		}

		

		[HttpGet, ActionName("getviewidlist")]
		public HttpResponseMessage GetViewIdList([FromUri] Guid tableid)
		{
			try
			{
				// GuidListSerializer.Join collapses the table's view ids into one string for the
				// text response.
				string viewIdListXml = GuidListSerializer.Join(RequestSyncSession.Database.GetViewIds(tableid));
				return GetStringResponse(viewIdListXml);
			}
			catch (Exception e)
			{
				LogWriter.Current.LogException(e);
				throw;
			}
		}

		[ActionName("doesviewexist"), HttpGet]
		public HttpResponseMessage GetDoesViewExist([FromUri] Guid tableid, [FromUri] Guid viewid)
		{
			try
			{
				bool exists = RequestSyncSession.Database.ViewExists(tableid, viewid);
				return GetStringResponse(exists.ToString());
			}
			catch (Exception e)
			{
				LogWriter.Current.LogException(e);
				throw;
			}
		}

		[HttpGet, ActionName("getview")]
		public HttpResponseMessage GetView([FromUri] Guid tableid, [FromUri] Guid viewid)
		{
			try
			{
				string json = RequestSyncSession.Database.GetView(tableid, viewid);
				return GetStringResponse(json);
			}
			catch (Exception e)
			{
				LogWriter.Current.LogException(e);
				throw;
			}
		}

		[HttpPost, ActionName("setview")]
		public HttpResponseMessage PostView([FromUri] Guid tableid, [FromUri] Guid viewid)
		{
			try
			{
				// Views are keyed by both tableid and viewid from the query string, and the body
				// is passed unchanged.
				string json = Request.Content.ReadAsStringAsync().Result;
				RequestSyncSession.Database.SetView(tableid, viewid, json);
				return new HttpResponseMessage(HttpStatusCode.OK);
			}
			catch (Exception e)
			{
				LogWriter.Current.LogException(e);
				throw;
			}
		}

		

		/// <summary>
		/// Stamps the line with the local time in the "u" sortable pattern and adds a newline.
		/// ServerHost.Log drops it when no log sink is set.
		/// </summary>
		private void Output(string line)
		{
			ServerHost.Instance.Log(DateTime.Now.ToString("u") + " " + line + "\n");
		}
	}
}
