namespace App.Contracts
{
    /// <summary>
    /// What the kit pass reads from every importer that keeps a source id to new Guid mapping: the
    /// new record's Guid as a stored reference value for a source id.
    /// </summary>
    interface ImportContext
    {
        string GetGuidString(int oldKey);
    }
}
