/*
 * Holds the application version and database id sent to open a sync session.
 */
namespace CymeNex.Sync.Web.Models;
using System;
public class OpenSyncSessionRequest
{
    public string ApplicationVersion
    {
        get;
        set;
    }
    public Guid DatabaseId
    {
        get;
        set;
    }
}
