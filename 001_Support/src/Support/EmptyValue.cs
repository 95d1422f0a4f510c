/*
 * Represents a field with no recorded value. One shared instance returns blank text, a null sort
 * value, no updates and no update stamps.
 */
using System;
using System.Collections.Generic;
using CymeNex.Database;

namespace Support
{
	internal class EmptyValue : Value
	{
		const string Blank = "";

		static EmptyValue instance;
		List<UpdateStamp> noUpdates = new List<UpdateStamp>();

		EmptyValue() { }

		public static EmptyValue Instance
		{
			get { if (instance == null) { instance = new EmptyValue(); } return instance; }
		}
		public override string EditValueLatest { get { return Blank; } }
		public override string DisplayValueLatest { get { return Blank; } }
		public override object SortValueLatest { get { return null; } }
		public override IEnumerable<UpdateStamp> Updates { get { return noUpdates; } }
		internal override string GetStoredValueLatest(uint callDepth) { return Blank; }
		internal override string GetStoredValue(UpdateStamp update) { return Blank; }
		public override int CompareTo(Value other)
		{
			// Two empty values are equal. Against any other value, the comparison is delegated to
			// that value and negated, so its own ordering rules decide where blanks sort.
			if (other is EmptyValue) { return 0; } else { return -other.CompareTo(this); };
		}

		internal override UpdateStamp? EarliestUpdate { get { return null; } }
		internal override UpdateStamp? LatestUpdate { get { return null; } }
	}
}
