using System;
using System.IO;
using System.Data;
using System.Data.OleDb;
using System.Text;

namespace talreZo
{
	class DataImport
	{
		public DataImport ()
		{}

		// LISTTABLES pathname outputFileName
		public int ListTables(string pathname, string output)
		{
			string outputFileComplete = MakeCompletionPathname(output);
			// Stays 1002 (could not open database) unless some provider opens the file.
			int ret = 1002;
			try 
			{						
				using (StreamWriter outputFileStream = new StreamWriter(output, false, Encoding.Default))
				{	
					// ACE is tried before Jet; a provider that throws on open is skipped.
					foreach(string provider in new[] {
						"Provider=Microsoft.ACE.OLEDB.12.0; Data Source={0}",
						"Provider=Microsoft.Jet.OLEDB.4.0; Data Source={0}"
					})
					{
						try 
						{
							string connectionString = string.Format(provider, pathname);
							using (OleDbConnection connection = new OleDbConnection(connectionString))
							{
								connection.Open();
								ret = ListTables(connection, outputFileStream);
								break;
							}
						}
						catch (Exception)
						{ }
					}
				}
				
				LogStatus(outputFileComplete, ret);
				return ret;
			}
			catch (Exception e)
			{
				LogFailure(outputFileComplete, e.Message);
				return 1003;	// any other error
			}
		}
		
		// LISTTABLES db outputFileName
		private int ListTables(OleDbConnection connection, StreamWriter stream)
		{
			try
			{
				DataTable tables = connection.GetSchema("Tables");
				
			    foreach (DataRow row in tables.Rows)
				{
					// Columns 2 and 3 of the OLE DB "Tables" schema are TABLE_NAME and TABLE_TYPE.
					// Only rows of type "TABLE" are listed, so views and system tables are left
					// out.
					if (row.ItemArray[3].ToString() == "TABLE")
					{
						stream.WriteLine(row.ItemArray[2].ToString());
					}
				}
				
		        return 0;
		    }
		    catch (Exception)
			{ 
		        return 1000;
		    }		  
		}
			
		// DUMPEXCEL pathname outputFileName [count]
		// count = -1 means infinite
		public int DumpExcel(string pathname, string output, int count)
		{
			return DumpExcel(pathname, output, count, "");
		}

		public int DumpExcel(string pathname, string output, int count, string sheetname)
		{
			// The completion path is worked out before anything is written, so an existing
			// ".complete" file throws here and is reported as 1003 without the output file being
			// touched.
			string outputFileComplete = MakeCompletionPathname(output);
			int ret = 1002;	// could not open database
			try 
			{
				StreamWriter outputFileStream = new StreamWriter(output, false, Encoding.Default);
				using (outputFileStream)
				{
					// XML data sources are read-only.
					// We can only dump the schema of a Excel table or else it is locked and we can't open it :-(
					// So we copy the Excel file to a temporary file, open the copy, and delete it when finished.

					string temporaryPathname = System.IO.Path.GetTempFileName();
					try
					{
						// The copy overwrites the empty file GetTempFileName created. It is opened
						// with IMEX=1 so every column comes back as text, while the original is opened
						// with IMEX=0 to keep native types.
						System.IO.File.Copy(pathname, temporaryPathname, true);

						// check that copy worked while original file is still open
						System.IO.FileInfo origFileInfo = new System.IO.FileInfo(pathname);
						System.IO.FileInfo copyFileInfo = new System.IO.FileInfo(temporaryPathname);
						// Only the lengths are compared; equal lengths are taken as proof the copy
						// finished.
						if (origFileInfo.Length != copyFileInfo.Length)
							throw new Exception("File not copied!");
					}
					catch (Exception)
					{
						// A failed copy leaves no temporary file behind.
						System.IO.File.Delete(temporaryPathname);
						throw;
					}

					// try the various OLEDB providers available in order of preference
					string[] providers = {
						"Provider=Microsoft.Jet.OLEDB.4.0; Data Source={0}; Extended Properties=\"Excel 8.0;HDR=No;IMEX=0\"",
						"Provider=Microsoft.ACE.OLEDB.12.0; Data Source={0}; Extended Properties=\"Excel 12.0;HDR=No;IMEX=0\"",
						"Provider=Microsoft.Jet.OLEDB.4.0; Data Source={0}; Extended Properties=\"HDR=No;IMEX=0\"",
						"Provider=Microsoft.ACE.OLEDB.12.0; Data Source={0}; Extended Properties=\"HDR=No;IMEX=0\"",
						"Provider=Microsoft.Jet.OLEDB.4.0; Data Source={0}",
						"Provider=Microsoft.ACE.OLEDB.12.0; Data Source={0}"
					};
					                  
					// Providers are tried in order and the first one that opens and dumps without
					// throwing wins. Every failure is swallowed, so if none succeeds ret stays
					// 1002.
					foreach(string provider in providers)
					{
						try 
						{
							string connectionString0;
							string connectionString1;
							if (provider.Contains("IMEX=0"))
							{
								connectionString0 = string.Format(provider,pathname);
								// Both connections use the same provider string and differ only in
								// the file and the IMEX value, so the two readers see the same
								// sheet with the same column layout.
								connectionString1 = string.Format(provider.Replace("IMEX=0", "IMEX=1"),temporaryPathname);
								using (OleDbConnection connection0 = new OleDbConnection(connectionString0))
								using (OleDbConnection connection1 = new OleDbConnection(connectionString1))
								{
									connection0.Open();
									connection1.Open();
									string table = "";
									// An empty sheet name means the first worksheet found in the
									// schema. A given name gets "$" appended, the way worksheet
									// tables are named.
									if (sheetname == "") {
										table = GetTableName(connection0);
									} else {
										table = sheetname + "$";
									}
									ret = DumpExcelData(connection0, connection1, table, outputFileStream, count);
									break;
								}
							}
							else 
							{
								connectionString0 = string.Format(provider, pathname);
								using (OleDbConnection connection0 = new OleDbConnection(connectionString0))
								{
									connection0.Open();
									string table = "";
									if (sheetname == "") {
										table = GetTableName(connection0);
									} else {
										table = sheetname + "$";
									}
									ret = DumpData(connection0, table, outputFileStream, count, false);
									break;
								}
							}
						}
						catch (Exception)
						{ }
					}

					// The temporary copy is removed even when every provider failed. A failed
					// delete is ignored so it cannot change the returned status.
					try
					{
						System.IO.File.Delete(temporaryPathname);
					}
					catch (Exception)
					{ }
				}
				
				LogStatus(outputFileComplete, ret);
				return ret;
			}
			catch (Exception e)
			{
				LogFailure(outputFileComplete, e.Message);
				return 1003;	// any other error
			}
		}
		
		// get the first sheet from an xml/excel file
		private string GetTableName(OleDbConnection connection)
		{
			DataTable schemaTable = connection.GetSchema("Tables");
			foreach (DataRow row in schemaTable.Rows)
			{
				if ((string)row["TABLE_TYPE"] == "TABLE")
				{
					string name = (string)row["TABLE_NAME"];
					// _xlnm#_FilterDatabase is the hidden range Excel creates for autofilters, so
					// it is skipped.
					if (name != "_xlnm#_FilterDatabase") {
						// it has a $ on the end, so force string in quotes
						if (name.EndsWith("$") || name.EndsWith("$'"))
							return name;
					}
				}
			}
			// Fallback when no name ending in "$" is found; the query then fails if the file has
			// no Sheet1.
			return "Sheet1$";
		}
		
		// DUMPEXCEL pathname (temp) (original) [count]
		// count = -1 means infinite
		private int DumpExcelData(OleDbConnection connection0, OleDbConnection connection1, string table, StreamWriter output, int count)
		{
			StringBuilder buffer = new StringBuilder(1024);
			string queryFields = "*";
			
			// code might blow up for multi-GB files, in which case SSIS can't do the job anyway
			using (OleDbCommand command0 = connection0.CreateCommand())
			using (OleDbCommand command1 = connection1.CreateCommand())
			{
				// read all columns
				command0.CommandText = command1.CommandText = string.Format("SELECT {0} FROM [{1}]", queryFields, EscapeIdentifier(table));   // croaks on spaces in column names
				command0.CommandType = command1.CommandType = CommandType.Text;
				command0.CommandTimeout = command1.CommandTimeout = 0;
				using (OleDbDataReader reader0 = command0.ExecuteReader())
				using (OleDbDataReader reader1 = command1.ExecuteReader())
				{
					// The two readers are paired by position, so they must have the same number of
					// columns.
					if (reader0.FieldCount != reader1.FieldCount)
						throw new Exception("Different number of fields!");
					int fieldCount = reader0.FieldCount;
					
					// header row from reader1
					reader1.Read();
					buffer.Length = 0;
					for (int i = 0; i < fieldCount ; i++)
					{
						object value = reader1[i];
						string x = value != null ? value.ToString() : "";
						if (i >= 1)
							buffer.Append('\t');    // tab
						buffer.Append(x);
					}
					output.WriteLine(buffer);
					
					// data from reader0, original column types not converted to text
					int nRows = 0;
					// reader0 skips the header row too, so both readers stay on the same row.
					reader0.Read();
					while(reader0.Read() && reader1.Read())
					{
						buffer.Length = 0;
						for (int i = 0; i < fieldCount ; i++)
						{
							object value0 = reader0[i];
							object value1 = reader1[i];
							
							string s = "";
							if (value0 != null)
							{
								switch (Type.GetTypeCode(value0.GetType()))
								{
									// not correct for Excel, returned as DateTime but hour/min/second missing so can't distinguish
									case TypeCode.DateTime:
										DateTime dt = ((DateTime) value0);
										// A value whose time part is exactly midnight is written
										// as a date only. Any other value gets the full date and
										// time of the current culture.
										if (dt.Hour == 0 && dt.Minute == 0 && dt.Second == 0 && dt.Millisecond == 0)
										{
											s = dt.ToShortDateString();
										}
										else
										{
											s = dt.ToString("G");	// Default date and time format for the current culture
										}
										break;
									case TypeCode.Single:
									case TypeCode.Double:
										// avoid scientific notation
										s = value0.ToString();
										break;
									// For all other types the text value from the IMEX=1 copy is
									// used, and the native value only when that text is null.
									default:
										// Excel fields don't return correct type names
										if (value1 != null)
										{
											s = value1.ToString();
										}
										else if (value0 != null)
										{
											s = value0.ToString();
										}
										break;
								}
							}
							else if (value1 != null)
							{
								s = value1.ToString();
							}
				
							if (i >= 1)
								buffer.Append('\t');    // tab
							buffer.Append(CleanCell(s));
						}
						output.WriteLine(buffer);
						nRows++;
						// A count of 0 or below means no limit. For example, /COUNT=5 stops after
						// five data rows, not counting the header.
						if (count >= 1 && nRows >= count)
							break;  // count == -1 => no limit
					}
				}
			}   
			return 0;	// ok
		}
		
		// DUMPACCESS pathname table db.dump [count]
		// count = -1 means infinite
		public int DumpAccess(string pathname, string table, string output, int count, bool bOutputHeader)
		{
			string outputFileComplete = MakeCompletionPathname(output);
			int ret = 1002;
			try 
			{
				using (StreamWriter outputFileStream = new StreamWriter(output, false, Encoding.Default))
				{	
					// Once a provider has opened the database, a failed dump is reported as an error
					// instead of trying the next provider.
					bool opened = false;
					foreach(string provider in new[] {
						"Provider=Microsoft.ACE.OLEDB.12.0; Data Source={0}",
						"Provider=Microsoft.Jet.OLEDB.4.0; Data Source={0}"
					})
					{
				        try 
				        {
				            string connectionString = string.Format(provider, pathname);
				            using (OleDbConnection connection = new OleDbConnection(connectionString))
				            {
				                connection.Open();
				                opened = true;
				                ret = DumpData(connection, table, outputFileStream, count, bOutputHeader);
				                break;
				            }
				        }
				        catch (Exception) when (!opened)
				        { }
					}
				}
				
				LogStatus(outputFileComplete, ret);
				return ret;
			}
			catch (Exception e)
			{
				LogFailure(outputFileComplete, e.Message);
				return 1003;	// any other error
			}
		}
		
		// DUMPACCESS db table db.dump [count]
		// count = -1 means infinite
		private int DumpData(OleDbConnection connection, string table, StreamWriter output, int count, bool bIncludeHeader)
		{
			using (OleDbCommand command = connection.CreateCommand())
			{
				// read all columns
				command.CommandText = string.Format("SELECT * FROM [{0}]", EscapeIdentifier(table));
				command.CommandType = CommandType.Text;
				command.CommandTimeout = 0; // unlimited
				using (OleDbDataReader reader = command.ExecuteReader())
				{
					if (bIncludeHeader)
						WriteColumnHeader(reader, output);

					// rows from reader
					StringBuilder buffer = new StringBuilder(1024);
					int nRows = 0;
					while(reader.Read())
					{
						buffer.Length = 0;
						for (int i = 0; i < reader.FieldCount ; i++)
						{
							object value = reader[i];
							string x = value == null ? "" : value.ToString();
							
							if (i >= 1)
								buffer.Append("\t");    // tab
							buffer.Append(CleanCell(x));
						}
						output.WriteLine(buffer);
						nRows++;
						if (count >= 1 && nRows >= count)
							break;	// count == -1 => no limit
						
					}
				}
				return 0;	// ok
			}   
		}

		// escapes a table name for use inside square brackets
		private string EscapeIdentifier(string name)
		{
			// A "]" inside a name is doubled, so "a]b" becomes "a]]b" and cannot close the
			// brackets early.
			return name == null ? "" : name.Replace("]", "]]");
		}

		private void WriteColumnHeader(OleDbDataReader reader, StreamWriter output)
		{
			try
			{
				StringBuilder headerRow = new StringBuilder(1024);
				for (int i=0; i<reader.FieldCount;i++)
				{
					if (i >= 1)
						headerRow.Append("\t");
					headerRow.Append(reader.GetName(i));
				}
				output.WriteLine(headerRow);
			}
			catch (Exception)
			{
				throw new Exception("Datareader object not initialised when calling WriteColumnHeader method.");			
			}
		}
		
		// removes unprintable characters
		private string CleanCell(string cell)
		{
			if (string.IsNullOrEmpty(cell))
				return "";
			
			string text = "";
			foreach(char c in cell)
			{
				// Tabs would break the tab-separated layout and are turned into spaces, as is DEL.
				// Other control characters below space, including CR and LF, are dropped so that
				// each record stays on one line.
				if (c=='\t' || c==0x7f)
				{
					text += ' ';
				}
				else if (c>=' ')
				{
					text += c;
				}
			}
			return text;
		}
		
		private string MakeCompletionPathname(string output)
		{
			// The caller polls for this file, so it must not exist from an earlier run. It holds
			// either "STATUS=n" or "ERROR=message".
			string outputFileComplete = output + ".complete";
			if (File.Exists(outputFileComplete))
				throw new Exception(string.Format("Completion file '{0}' already exists", outputFileComplete));
			return outputFileComplete;
		}
		
		private void LogStatus(string pathname, int ret)
		{
			try 
			{
				// Encoding.Default is the system ANSI code page, the same one the data files use.
				StreamWriter outputFileComplete = new StreamWriter(pathname, false, Encoding.Default);
				using (outputFileComplete)
				{
					outputFileComplete.WriteLine("STATUS=" + ret.ToString());
				}
			}
			catch (Exception)
			{
				// make no attempt to recover, what error message should we use?
			}
		}
		
		private void LogFailure(string pathname, string msg)
		{
			try 
			{
				StreamWriter outputFileComplete = new StreamWriter(pathname, false, Encoding.Default);
				using (outputFileComplete)
				{
					outputFileComplete.WriteLine("ERROR=" + msg);
				}
			}
			catch (Exception)
			{
				// make no attempt to recover
			}
		}
		
	}
}
