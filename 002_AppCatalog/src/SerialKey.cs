using System;

namespace App.Catalog
{
	/// <summary>
	/// A key made of three 32 bit blocks written as 24 hex digits.
	/// </summary>
	/// <remarks>
	/// Dashes and spaces in the key are ignored. The first two blocks are decrypted together with the last block.
	/// </remarks>
	internal class SerialKey
	{
		private uint surveyNumber;
		private uint surveyClass;
		private uint checkSum;
		private const uint Key1 = 3255957258u;
		private const uint Key2 = 139448519u;
		private const uint Key3 = 502697883u;
		private const uint Key4 = 1592286092u;

		/// <summary>
		/// Parses the specified key and decrypts its blocks.
		/// </summary>
		/// <param name="toParseID"></param>
		public void Decrypt( string toParseID)
		{
			// Only dashes and spaces are removed, so any other separator makes the length check
			// fail.
			string shortID = toParseID.Replace("-","").Replace(" ",""); //remove any separators

			// 24 hex digits give three 8 digit blocks of 32 bits each.
			if (shortID.Length != 24 ) 
			{
				throw new UnlicensedException("Survey ID invalid length: " + toParseID); 
			}

			try
			{
				surveyNumber = uint.Parse(shortID.Substring(0, 8), System.Globalization.NumberStyles.HexNumber);
				surveyClass = uint.Parse(shortID.Substring(8, 8), System.Globalization.NumberStyles.HexNumber);
				checkSum = uint.Parse(shortID.Substring(16, 8), System.Globalization.NumberStyles.HexNumber);
			}
			catch ( FormatException)
			{
				throw new UnlicensedException("Survey ID invalid character: " + toParseID); 
			}

			// Copies are used because the cipher's out parameters overwrite the same variables it
			// reads from.
			uint sn = surveyNumber;
			uint sclass = surveyClass;
			uint cksum = checkSum;
			// The last block is chained: it is first paired with the second block, and its new
			// value is then paired with the first block.
			XteaCipher.EncryptBlock(sclass, cksum, out sclass, out cksum, Key1, Key2, Key3, Key4);
			// This call must stay after the one above, since it uses the checksum that call
			// produced.
			XteaCipher.EncryptBlock(sn, cksum, out sn, out cksum, Key1, Key2, Key3, Key4);
			surveyNumber =  sn;
			surveyClass = sclass;
			checkSum = cksum;
		}

		/// <summary>
		/// Returns true if the first block of the key is equal to the specified value
		/// </summary>
		/// <param name="hexStringPart">Must be a hex string</param>
		/// <returns></returns>
		public bool MatchesFirstBlock( string hexStringPart)
		{
			// Throws FormatException for text that is not hex and OverflowException for more than
			// 8 significant digits.
			if (surveyNumber ==  System.UInt32.Parse(hexStringPart, System.Globalization.NumberStyles.HexNumber))
			{
				return true;
			}
			return false;
		}

		public  UInt32 LastBlock   
		{
			get
			{
				return checkSum;
			}
		}

		public SerialKey()
		{
		}
	}
}
