// Stand-in for System.Data.OleDb.OleDbDataReader (see OleDbConnection.cs): only the members DataImport.cs calls.
using System.Collections.Generic;

namespace System.Data.OleDb
{
	public class OleDbDataReader : IDisposable
	{
		private readonly string[] m_names;
		private readonly List<object[]> m_rows;
		private int m_current = -1;

		internal OleDbDataReader(string[] names, List<object[]> rows)
		{
			m_names = names;
			m_rows = rows;
		}

		public int FieldCount
		{
			get { return m_names.Length; }
		}

		// A null cell is DBNull, as the providers give it.
		public object this[int ordinal]
		{
			get
			{
				object[] row = m_rows[m_current];
				return ordinal < row.Length && row[ordinal] != null ? row[ordinal] : DBNull.Value;
			}
		}

		public string GetName(int ordinal)
		{
			return m_names[ordinal];
		}

		public bool Read()
		{
			return ++m_current < m_rows.Count;
		}

		public void Dispose()
		{
		}
	}
}
