/*
 * Collects report entries and notes under a group name, keeping both in insertion order. They are
 * exposed as IReadOnlyList views of the same internal lists, so later AddEntry or AddNote calls
 * show through lists a caller already holds.
 */
using System.Collections.Generic;

namespace App.Catalog
{
	/// <summary>
	/// A named group of report entries with notes.
	/// </summary>
	internal class ReportGroup
	{
		private List<FieldDescriptor> entries;
		private List<string> notes;
		private string name;

		public string Name
		{
			get
			{
				return name;
			}
			internal set
			{
				name = value;
			}
		}

		public IReadOnlyList<string> Notes
		{
			get
			{
				return notes;
			}
		}

		public IReadOnlyList<FieldDescriptor> Entries
		{
			get
			{
				return entries;
			}
		}

		internal ReportGroup(string groupName)
		{
			Name = groupName;
			entries = new List<FieldDescriptor>();
			notes = new List<string>();
		}

		internal void AddNote(string note)
		{
			notes.Add(note);
		}

		internal void AddEntry(FieldDescriptor entry)
		{
			entries.Add(entry);
		}
	}
}
