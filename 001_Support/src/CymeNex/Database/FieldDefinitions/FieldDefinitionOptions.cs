/*
 * Bit flags for field definitions, combined with bitwise OR.
 */
using System;

using CymeNex.Database.FieldDefinitions;

namespace CymeNex.Database.FieldDefinitions
{
	[Flags]
	public enum FieldDefinitionOptions : uint
	{
		None = 0,
		Mandatory = 1,
		Unique = 2,
		Hyperlink = 4,
		PreviousValuesDropDown = 8,
	}
}
