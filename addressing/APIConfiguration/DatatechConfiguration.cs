using System;
using System.Collections.Generic;

namespace addressing.APIConfiguration
{
	/// <summary>
	/// Settings of the US engine.
	/// </summary>
	public class DatatechConfiguration : APIConfiguration
	{
		public enum ProcessingTypes
		{
			Standard,
			CASS
		}

		public ProcessingTypes Processing { get; set; }
		public bool UseMixed { get; set; }
		public bool UseAlias { get; set; }
		public bool CompanyZipLookup { get; set; }

		/// <summary>
		/// The CASS summary file given by /cass=, or null.
		/// </summary>
		public string CassFile { get; set; }

		private readonly TIGERDataConfiguration m_tigerData = new TIGERDataConfiguration();
		public TIGERDataConfiguration TigerData
		{
			get { return m_tigerData; }
		}

		/// <summary>
		/// The TIGER geocoding output of US addresses.
		/// </summary>
		public class TIGERDataConfiguration
		{
			public enum TIGERDataTypes
			{
				InputZip,
				Latitude,
				Longitude,
				Block,
				CMSA,
				LatFrom,
				LatTo,
				LongFrom,
				LongTo,
				Plus4,
				PMSA,
				Side,
				Tract,
				MatchLevel,
				ProcessingMessage
			}

			public class TIGERDataColumn
			{
				public bool Enabled { get; set; }
				public int ColumnWidth { get; set; } = 50;
			}

			public bool Enabled { get; set; }
			public bool OnlyCodeValidAddress { get; set; } = true;
			public bool AppendDefaultPlus4 { get; set; } = true;

			/// <summary>
			/// Holds a column for every TIGERDataTypes value.
			/// </summary>
			private readonly Dictionary<TIGERDataTypes, TIGERDataColumn> m_tigerDataColumns = new Dictionary<TIGERDataTypes, TIGERDataColumn>();
			public Dictionary<TIGERDataTypes, TIGERDataColumn> TigerDataColumns
			{
				get { return m_tigerDataColumns; }
			}

			public TIGERDataConfiguration()
			{
				foreach (TIGERDataTypes type in Enum.GetValues(typeof(TIGERDataTypes)))
					m_tigerDataColumns.Add(type, new TIGERDataColumn());
			}
		}
	}
}
