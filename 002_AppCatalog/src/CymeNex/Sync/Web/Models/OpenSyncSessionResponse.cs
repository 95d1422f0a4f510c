/*
 * Reply to opening a sync session, carrying a success flag, the session id and an error message.
 */
namespace CymeNex.Sync.Web.Models;
using System;
public class OpenSyncSessionResponse
{
    public bool IsSuccessful
    {
        get;
        set;
    }
    public Guid SyncSessionId
    {
        get;
        set;
    }
    public string ErrorMessage
    {
        get;
        set;
    }
}
