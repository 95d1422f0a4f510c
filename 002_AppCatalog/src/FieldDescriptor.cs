/*
 * Holds an id, a label and a description. The constructor builds the description from the trimmed
 * summary and then the trimmed details, following each with one of two resource strings chosen by
 * whether the text already ends with a third.
 */
using System;

namespace App.Catalog
{
	/// <summary>
	/// Describes a field by its id, label and a description built from two texts.
	/// </summary>
	internal class FieldDescriptor
	{
		private Guid entryId;
		private string label;
		private string description;

		public Guid EntryId
		{
			get
			{
				return entryId;
			}
			private set
			{
				entryId = value;
			}
		}

		public string Label
		{
			get
			{
				return label;
			}
			private set
			{
				label = value;
			}
		}

		public string Description
		{
			get
			{
				return description;
			}
			private set
			{
				description = value;
			}
		}

		public FieldDescriptor(Guid id, string labelText, string details, string summary)
		{
			EntryId = id;
			Label = labelText;
			Description = "";
			// Trim throws on null, so both texts must be non-null, and a text that is only
			// whitespace adds nothing to the description.
			details = details.Trim();
			summary = summary.Trim();
			if (summary != "")
			{
				if (summary.EndsWith(ResourceStrings.Get(33277)))
				{
					Description = Description + summary + ResourceStrings.Get(34402);
				}
				else
				{
					Description = Description + summary + ResourceStrings.Get(48393);
				}
			}
			if (details != "")
			{
				if (details.EndsWith(ResourceStrings.Get(33277)))
				{
					Description = Description + details + ResourceStrings.Get(34402);
				}
				else
				{
					Description = Description + details + ResourceStrings.Get(48393);
				}
			}
			// The final trim means that two empty texts leave the description as an empty string.
			Description = Description.Trim();
		}
	}
}
