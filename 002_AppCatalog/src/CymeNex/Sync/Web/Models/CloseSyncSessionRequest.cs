/*
 * Carries the id of the sync session a caller asks to close.
 */
namespace CymeNex.Sync.Web.Models;
using System;
internal class CloseSyncSessionRequest
{
    public Guid SyncSessionId
    {
        get;
        set;
    }
}
