namespace addressing.APIConfiguration
{
	/// <summary>
	/// Where and how often the progress of a run is written.
	/// </summary>
	public class ProgressLoggingConfiguration
	{
		public class SqlLogConfiguration
		{
			public string TableName { get; set; }
			public int Identifier { get; set; }
		}

		private readonly SqlLogConfiguration m_sqlLog = new SqlLogConfiguration();
		public SqlLogConfiguration SqlLog
		{
			get { return m_sqlLog; }
		}

		public string FilePath { get; set; }

		/// <summary>
		/// In milliseconds.
		/// </summary>
		public int Interval { get; set; }
	}
}
