/*
 * Holds two ids that cannot change after construction, a parameter id and its value id, and
 * matches pairs only when both ids are equal.
 */
using CymeNex.Database;
using System;

namespace Support
{
	internal class IdPair
	{
		Guid firstId;
		Guid secondId;

		public IdPair(Guid first, Guid second) { FirstId = first; SecondId = second; }
		public Guid FirstId { get { return firstId; } private set { firstId = value; } }
		public Guid SecondId { get { return secondId; } private set { secondId = value; } }
		public bool MatchesIds(IdPair other) { if (FirstId != other.FirstId) { return false; } if (SecondId != other.SecondId) { return false; } return true; }
	}
}
