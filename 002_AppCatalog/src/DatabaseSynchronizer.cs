/*
 * Brings two repository sessions into agreement, table by table, for a fixed list of database ids.
 * Synchronize first gathers, per database, the union of table ids known to either session. For
 * each table it copies the link text from whichever side has it, or, when both have it, from the
 * side whose recorded save time is later. Every copy bumps a shared change counter, which
 * Synchronize returns. A progress callback gets a percentage after each table and can cancel the
 * run by returning true.
 */
namespace App.Catalog;
using System;
using System.Collections.Generic;
using System.IO;
internal class DatabaseSynchronizer
{
    /// <summary>
    /// Databases to synchronize, visited in this order; both sessions are queried with the same
    /// ids.
    /// </summary>
    private IReadOnlyList<Guid> databaseIds;
    private IRepositorySession sessionA;
    private IRepositorySession sessionB;
    /// <summary>
    /// Incremented once per copied table and never reset, so it accumulates across calls on the
    /// same instance.
    /// </summary>
    private uint changeCount;
    internal DatabaseSynchronizer(IReadOnlyList<Guid> databaseIds, IRepositorySession sessionA, IRepositorySession sessionB)
    {
        this.databaseIds = databaseIds;
        this.sessionA = sessionA;
        this.sessionB = sessionB;
    }
    internal uint ChangeCount
    {
        get
        {
            return this.changeCount;
        }
        private set
        {
            this.changeCount = value;
        }
    }
    /// <summary>
    /// Returns the running change count, so a second call on one instance adds to the first call's
    /// total.
    /// </summary>
    internal uint Synchronize(LoadProgress.ProgressCallback progress)
    {
        // Retrieve the table ids of each database
        IReadOnlyDictionary<Guid, IReadOnlyList<Guid>> tableIdsByDatabase = this.GetTableIdsByDatabase();
        // Count the number of tables
        int total = this.CountTables(tableIdsByDatabase);
        int done = 0;
        for (int i = 0; i < this.databaseIds.Count; i++)
        {
            Guid databaseId = this.databaseIds[i];
            // Every id has an entry because GetTableIdsByDatabase walks the same list; a duplicate
            // id in databaseIds would already have made Dictionary.Add throw there.
            IReadOnlyList<Guid> tableIds = tableIdsByDatabase[databaseId];
            for (int j = 0; j < tableIds.Count; j++)
            {
                Guid tableId = tableIds[j];
                bool flag = this.sessionA.IsLinked(databaseId, tableId);
                bool flag2 = this.sessionB.IsLinked(databaseId, tableId);
                // Linked on both sides means merge by save time; linked only on A copies A to B;
                // linked only on B copies B to A. A table linked on neither side is skipped but
                // still counts toward progress.
                if (flag)
                {
                    if (flag2)
                    {
                        this.MergeTable(this.sessionA, this.sessionB, databaseId, tableId);
                    }
                    else
                    {
                        this.CopyTable(this.sessionA, this.sessionB, databaseId, tableId);
                    }
                }
                else if (flag2)
                {
                    this.CopyTable(this.sessionB, this.sessionA, databaseId, tableId);
                }
                done++;
                // A true return means cancel; tables already copied stay copied, and the exception
                // carries an empty message.
                if (progress(this.GetPercentage(total, done)))
                {
                    // Canceled
                    throw new ReportException("");
                }
            }
        }
        // Sent again after the loop so the callback sees 100 even when there were no tables and
        // the loop never ran.
        progress(100);
        return this.ChangeCount;
    }
    private IReadOnlyDictionary<Guid, IReadOnlyList<Guid>> GetTableIdsByDatabase()
    {
        Dictionary<Guid, IReadOnlyList<Guid>> dictionary = new Dictionary<Guid, IReadOnlyList<Guid>>();
        for (int i = 0; i < this.databaseIds.Count; i++)
        {
            Guid databaseId = this.databaseIds[i];
            List<Guid> list = new List<Guid>();
            foreach (Guid current in this.sessionA.GetTableIds(databaseId))
            {
                list.Add(current);
            }
            foreach (Guid current2 in this.sessionB.GetTableIds(databaseId))
            {
                // Contains keeps each table id once per database; A's tables come first, then
                // tables only B reports.
                if (!list.Contains(current2))
                {
                    list.Add(current2);
                }
            }
            dictionary.Add(databaseId, list);
        }
        return dictionary;
    }
    /// <summary>
    /// Reads the whole source text and disposes the reader before opening the target writer, so
    /// both links are never open together. The target's text is replaced by the source's.
    /// </summary>
    private void CopyTable(IRepositorySession source, IRepositorySession target, Guid databaseId, Guid tableId)
    {
        string value;
        using (TextReader textReader = source.OpenLinkReader(databaseId, tableId))
        {
            value = textReader.ReadToEnd();
        }
        using (TextWriter textWriter = target.OpenLinkWriter(databaseId, tableId))
        {
            textWriter.Write(value);
        }
        // One change per copied table, in either direction.
        this.ChangeCount++;
    }
    /// <summary>
    /// Equal save times leave both sides untouched and add no change.
    /// </summary>
    private void MergeTable(IRepositorySession baseA, IRepositorySession baseB, Guid databaseId, Guid tableId)
    {
        // Retrieve the table last-save-timestamp on both BaseA and BaseB
        DateTime t = this.GetLastSaveTime(baseA, databaseId, tableId);
        DateTime t2 = this.GetLastSaveTime(baseB, databaseId, tableId);
        // If the table on BaseA is newer, replace the one on BaseB with it
        if (t > t2)
        {
            this.CopyTable(baseA, baseB, databaseId, tableId);
            return;
        }
        // Else if the table on BaseB is newer, replace the one on BaseA with it
        if (t < t2)
        {
            this.CopyTable(baseB, baseA, databaseId, tableId);
        }
    }
    /// <summary>
    /// Opens its own reader, so a following CopyTable rereads the link from the start. The date is
    /// read using EntityWriter's entity element and name attribute.
    /// </summary>
    private DateTime GetLastSaveTime(IRepositorySession session, Guid databaseId, Guid tableId)
    {
        DateTime result;
        using (TextReader textReader = session.OpenLinkReader(databaseId, tableId))
        {
            result = DateTimeXmlReader.ReadDate(textReader, EntityWriter.EntityElement, EntityWriter.EntityNameAttribute);
        }
        return result;
    }
    /// <summary>
    /// Because each list is already deduplicated, this equals the number of inner-loop passes in
    /// Synchronize.
    /// </summary>
    private int CountTables(IReadOnlyDictionary<Guid, IReadOnlyList<Guid>> tableIdsByDatabase)
    {
        int num = 0;
        foreach (Guid current in tableIdsByDatabase.Keys)
        {
            foreach (Guid current2 in tableIdsByDatabase[current])
            {
                num++;
            }
        }
        return num;
    }
    private int GetPercentage(int total, int done)
    {
        // No tables: report 100 rather than divide by zero.
        if (total == 0)
        {
            return 100;
        }
        // Integer division truncates, e.g. 2 of 3 tables gives 200 / 3 = 66.
        return done * 100 / total;
    }
}
