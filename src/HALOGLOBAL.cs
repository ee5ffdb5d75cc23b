/*
 * Holds one game variable as mutable text fields plus an address; it is used both for catalog
 * entries and for the ten trainer slots.
 */
using System;
using System.Text;

namespace EditBellalorTrainer
{
	/// <summary>
	/// Encapsulates all the info about a halo global.
	/// </summary>
	public class HALOGLOBAL
	{
		public StringBuilder nameString;
		public UInt64 address;
		public StringBuilder shortNameString;
		public StringBuilder descString;

		public HALOGLOBAL(String qName, UInt64 qAddr, String qDesc)
		{
			nameString = new StringBuilder(qName);
			address = qAddr;
			
			// The descriptive identifier seeds both the short name and the description, as two
			// separate builders.
			shortNameString = new StringBuilder(qDesc);

			descString = new StringBuilder(qDesc);
		}

		public HALOGLOBAL()
		{
			nameString = new StringBuilder("NULL");
			address = 0;
			
			shortNameString = new StringBuilder("NULL");

			descString = new StringBuilder("NULL");
		}

		public override string ToString() 
		{
			// List boxes draw items with this text, e.g. 'NULL (NULL)' for a placeholder.
			return nameString.ToString() + " (" + shortNameString + ")";
		}
	}
}
