using System.Collections.Generic;

namespace addressing.APIConfiguration
{
	/// <summary>
	/// Where the source records come from and where the corrected records go.
	/// </summary>
	public class DatabaseConfiguration
	{
		public enum DatabaseTypes
		{
			SQLServer,
			FoxProDBF
		}

		public DatabaseTypes DatabaseType { get; set; }
		public string ConnectionString { get; set; }
		public string BulkImportFilePath { get; set; }

		private readonly SourceConfiguration m_sourceSettings = new SourceConfiguration();
		public SourceConfiguration SourceSettings
		{
			get { return m_sourceSettings; }
		}

		private readonly OutputConfiguration m_outputSettings = new OutputConfiguration();
		public OutputConfiguration OutputSettings
		{
			get { return m_outputSettings; }
		}

		public class SourceConfiguration
		{
			private readonly List<Table> m_tables = new List<Table>();
			public List<Table> Tables
			{
				get { return m_tables; }
			}

			private readonly List<SourceColumn> m_columns = new List<SourceColumn>();
			public List<SourceColumn> Columns
			{
				get { return m_columns; }
			}
		}

		public class OutputConfiguration
		{
			public string OutputTableName { get; set; }
			public bool OutputPafFlag { get; set; }
			public bool OutputPafDesc { get; set; }
			public bool OutputPafDescExtra { get; set; }
			public bool UseMailFormat { get; set; }
			public bool CompanyDefinedInOutput { get; set; }
			public string ProgressTableName { get; set; }
			public string FaultsTableName { get; set; }

			private readonly List<OutputColumn> m_outputColumns = new List<OutputColumn>();
			public List<OutputColumn> OutputColumns
			{
				get { return m_outputColumns; }
			}

			private readonly MailFormatColumns m_mailFormatOutputColumns = new MailFormatColumns();
			public MailFormatColumns MailFormatOutputColumns
			{
				get { return m_mailFormatOutputColumns; }
			}
		}

		/// <summary>
		/// The columns of the mailing format: five address lines and the postcode.
		/// </summary>
		public class MailFormatColumns
		{
			public MailFormatColumn Address1Column { get; } = new MailFormatColumn();
			public MailFormatColumn Address2Column { get; } = new MailFormatColumn();
			public MailFormatColumn Address3Column { get; } = new MailFormatColumn();
			public MailFormatColumn Address4Column { get; } = new MailFormatColumn();
			public MailFormatColumn Address5Column { get; } = new MailFormatColumn();
			public MailFormatColumn PostcodeColumn { get; } = new MailFormatColumn();
		}

		public class MailFormatColumn
		{
			public string ColumnName { get; set; }
			public short MaxColumnWidth { get; set; }
		}
	}

	/// <summary>
	/// A source table; the one without a join is the main table.
	/// </summary>
	public class Table
	{
		public class Condition
		{
			public string name;
			public bool isEqualTo;
			public string value;
			public bool isIntegerType;
		}

		public string TableName { get; set; }
		public string UniqueRefColumn { get; set; }
		public string JoinToTableName { get; set; }
		public string JoinToTableColumn { get; set; }
		public string TableHints { get; set; }
		public string JoinType { get; set; }

		private readonly List<Condition> m_joinConditions = new List<Condition>();
		public List<Condition> JoinConditions
		{
			get { return m_joinConditions; }
		}

		private readonly List<Condition> m_whereConditions = new List<Condition>();
		public List<Condition> WhereConditions
		{
			get { return m_whereConditions; }
		}
	}

	/// <summary>
	/// A source column and the address element it holds.
	/// </summary>
	public class SourceColumn
	{
		public string TableName { get; set; }
		public string ColumnName { get; set; }
		public string AddressType { get; set; }
	}

	/// <summary>
	/// An output column, filled from the corrected elements it maps, or from the source element
	/// when the address was not corrected. The special columns have neither.
	/// </summary>
	public class OutputColumn
	{
		public string ColumnName { get; set; }

		private readonly List<string> m_correctedMappings = new List<string>();
		public List<string> CorrectedMappings
		{
			get { return m_correctedMappings; }
		}

		public string SourceMapping { get; set; }
	}
}
