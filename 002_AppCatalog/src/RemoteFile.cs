/*
 * Exposes one remote item, identified by a user id and an item id, as an IBinaryEntry through an
 * IRemoteApi client. It has no local path, so Path always throws. Exists and OpenReader both block
 * on the HTTP content by reading Result.
 */
using System;
using System.IO;
using System.Net.Http;

namespace App.Catalog
{
    class RemoteFile : IBinaryEntry
    {
        private IRemoteApi client = null;
        private Guid userId;
        private Guid itemId;

        public RemoteFile(IRemoteApi pv_client, Guid pv_user_uuid, Guid pv_lop_uuid)
        {
            this.client = pv_client;
            this.userId = pv_user_uuid;
            this.itemId = pv_lop_uuid;
        }

    public String Path { get { throw new NotSupportedException(); } }
        

        public bool Exists
        {
            get
            {
                // Boolean.Parse accepts only true or false, ignoring case and surrounding
                // whitespace, and throws FormatException on any other body.
                return Boolean.Parse(this.client.GetLinkedItem(this.userId,this.itemId).Content.ReadAsStringAsync().Result);
            }
        }

        public BinaryReader OpenReader()
        {
            try
            {
                HttpResponseMessage lv_response = this.client.FetchRelation(this.userId, this.itemId);
                if (lv_response == null)
                    return null;

                return new BinaryReader(lv_response.Content.ReadAsStreamAsync().Result);
            }
            catch (Exception e)
            {
                throw new System.ApplicationException("Open remote paragrapes version data file error: " + this.itemId.ToString() + ", " + e.Message, e);
            }
        }
	}
}
