/*
 * Serves one attachment held on a server as a binary data source through the REST client. Exists
 * parses the response body with Boolean.Parse, so any text other than true or false, in any letter
 * case, throws. OpenReader returns null when the client gives no response, and the caller owns the
 * returned reader.
 */
using System;
using System.IO;
using System.Net.Http;

namespace Support
{
	class RemoteAttachment : IBinaryDataSource
	{
		Guid ownerId;
		Guid attachmentId;
		IServerRestClient client;

		public RemoteAttachment(IServerRestClient restClient, System.Guid ownerGuid, System.Guid attachmentGuid)
		{
			client = restClient;
			ownerId = ownerGuid;
			attachmentId = attachmentGuid;
		}

		public string FileName
		{
			get
			{
				throw new System.NotSupportedException();
			}
		}

		public bool Exists
		{
			get
			{
				return Boolean.Parse(this.client.GetRecord(this.ownerId, this.attachmentId).Content.ReadAsStringAsync().Result);
			}
		}

		public BinaryReader OpenReader()
		{
			try
			{
				HttpResponseMessage a = this.client.DownloadFile(this.ownerId, this.attachmentId);

				if (a == null)
					return null;

				return new BinaryReader(a.Content.ReadAsStreamAsync().Result);
			}
			catch (System.Exception ex)
			{
				throw new System.ApplicationException(StringTable.GetString(85212) + this.attachmentId.ToString() + StringTable.GetString(85246) + ex.Message, ex);
			}
		}
	}
}
