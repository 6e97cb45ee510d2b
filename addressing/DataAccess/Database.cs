using System;
using System.Text;
using System.Data;
using System.Collections.Generic;

using addressing.Core;
using addressing.APIConfiguration;
using addressing.Scoring;

namespace addressing.DataAccess
{
	/// <summary>
	/// Database encapsulates the basic functions needed to access and performing logging during
	/// processing with the API.
	/// </summary>
	public abstract class Database
	{
		/// <summary>
		/// Messages of the exceptions raised by the Database.
		/// </summary>
		protected List<string> m_exceptionMessages = new List<string>();
		public List<string> ExceptionMessages
		{
			get { return m_exceptionMessages; }
		}

		/// <summary>
		/// Tells outsiders whether is is safe to call AppendTigerColumns
		/// to add Tiger columns to the output dataset.
		/// </summary>
		protected bool m_firstBlockProcessed;
		public bool FirstBlockProcessed
		{
			get { return m_firstBlockProcessed; }
		}

		/// <summary>
		/// Returns the total number of records present in the input set.
		/// If the count is expensive to compute, or not available from the database
		/// return 0.
		/// </summary>
		public abstract int GetTotalRecordCount();

		/// <summary>
		/// Called by API at the beginning of processing.
		/// Start() returns a data source for the API to process.
		/// </summary>
		public abstract IDataReader Start(bool appendTigerColumns);

		/// <summary>
		/// Database should write a row with the fields of the address
		/// in its output dataset.
		/// </summary>
		public abstract void SendData(Address address, API api);

		/// <summary>
		/// Called by the API for each row of input, so that
		/// the Database instance can update its logs with the state of the processing.
		/// </summary>
		public abstract void LogRecord(string uniqueRef, int fatal, ref bool isFatalRecord);

		/// <summary>
		/// Called by the API to update metrics about
		/// the processing that has been done, such as 200 input records
		/// have been processed.
		/// </summary>
		/// <param name="progress"></param>
		public abstract void LogProgress(string progress);

		/// <summary>
		/// Called by the API when it is done with processing.
		/// </summary>
		public abstract void Finish();

		/// <summary>
		/// Wraps each dot-separated part in brackets, e.g. "sales.orders" becomes
		/// "[sales].[orders]". Parts already bracketed, or containing "]", are wrapped again
		/// without escaping.
		/// </summary>
		public virtual string GetFormattedTableName(string tableName)
		{
			StringBuilder sb = new StringBuilder();
			string[] parts = tableName.Split('.');
			bool first = true;
			foreach (string p in parts)
			{
				if (first)
					first = false;
				else
					sb.Append(".");

				sb.AppendFormat("[{0}]", p);
			}
			return sb.ToString();
		}

		public virtual string GetTableNameNoSchema(string tableName)
		{
			string[] parts = tableName.Split('.');
			// The last part is the table, e.g. "db.sales.orders" gives "orders".
			return parts[parts.Length - 1];
		}

		/// <summary>
		/// Without a dot the schema is "dbo"; with one the first part is returned, so
		/// "db.sales.orders" yields "db", not "sales".
		/// </summary>
		public virtual string GetSchemaName(string tableName)
		{
			string schema = null;
			if (tableName.Contains("."))
			{
				string[] parts = tableName.Split('.');
				schema = parts[0];
			}
			else
			{
				schema = "dbo";
			}
			return schema;
		}

		/// <summary>
		/// GetAllCorrectedMappings appends all the corrected mappings to the output set.  This is used in the case
		/// that we have multievidence because we need all of them to be appended.
		/// </summary>
		protected virtual string GetAllCorrectedMappings(Address address, OutputColumn outputColumn)
		{
			StringBuilder sb = new StringBuilder();
			bool first = true;
			// Fields keep the order of CorrectedMappings; empty values are skipped, so no doubled
			// spaces appear between fields.
			foreach (string field in outputColumn.CorrectedMappings)
			{
				string fieldValue = address.GetOutputElement(field.ToLower());

				if (!String.IsNullOrEmpty(fieldValue))
				{
					if (first)
						first = false;
					else
						sb.Append(" ");

					sb.Append(fieldValue);
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Mappings that fall in the range from startExclusion up to but not including
		/// startInclusion are left out; all others are joined with single spaces.
		/// </summary>
		protected virtual string GetCorrectedMappingsExclude(Address address, OutputColumn outputColumn, FieldDictionary.AddressField startExclusion, FieldDictionary.AddressField startInclusion)
		{
			StringBuilder sb = new StringBuilder();
			bool first = true;
			bool fullAddressField = false;
			bool noOtherFields = true;

			foreach (string field in outputColumn.CorrectedMappings)
			{
				FieldDictionary.AddressField fieldMapping = FieldDictionary.MapAddressField(field.ToLower());
				// Marks whether any mapping lies in the enum range from state through fatalErrors;
				// this relies on the declared order of AddressField.
				if (fieldMapping >= FieldDictionary.AddressField.state &&
					fieldMapping <= FieldDictionary.AddressField.fatalErrors)
				{
					fullAddressField = true;
				}

				// A field counts as kept when it lies below startExclusion or at or above
				// startInclusion.
				if (fieldMapping < startExclusion || fieldMapping >= startInclusion)
				{
					noOtherFields = false;
					string fieldValue = address.GetOutputElement(field.ToLower());

					if (!String.IsNullOrEmpty(fieldValue))
					{
						if (first)
							first = false;
						else
							sb.Append(" ");

						sb.Append(fieldValue);
					}
				}
			}

			/*
				Case: No CorrectedMappings but corrected has { NoOtherFields == true }
				*Normal - we already appended the corrected mapping
				Case: No CorrectedMappings but no corrected output filled and { NoOtherFields == true && FullAddressField == false }
				*Problem - no corrected mapping means appending original, we need to return all of the corrected fields
				Case: No CorrectedMappings, no corrected output filled and { NoOtherFields == true && FullAddressField == true }
				*Blank field - do nothing, we don't want to return the original and returning the corrected would be blank
			 */

			if ((noOtherFields && !fullAddressField) || (first && !fullAddressField))
			{
				return address.GetInputElement(outputColumn.SourceMapping.ToLower());
			}
			else
			{
				return sb.ToString();
			}
		}

		/// <summary>
		/// The output table's columns and their widths: the unique reference, the output columns,
		/// then the TIGER columns when they are appended and the mailing format columns.
		/// </summary>
		protected List<KeyValuePair<string, int>> GetOutputColumns(Configuration config, bool appendTigerColumns)
		{
			DatabaseConfiguration.OutputConfiguration output = config.DatabaseSettings.OutputSettings;
			List<KeyValuePair<string, int>> columns = new List<KeyValuePair<string, int>>();
			Table main = config.DatabaseSettings.SourceSettings.Tables.Find(t => t.JoinToTableName == null);
			columns.Add(new KeyValuePair<string, int>(main.UniqueRefColumn, 255));
			foreach (OutputColumn column in output.OutputColumns)
				columns.Add(new KeyValuePair<string, int>(column.ColumnName, 4000));
			if (appendTigerColumns)
			{
				foreach (var tiger in config.DatatechSettings.TigerData.TigerDataColumns)
					if (tiger.Value.Enabled)
						columns.Add(new KeyValuePair<string, int>("TIGER_" + tiger.Key, tiger.Value.ColumnWidth));
			}
			if (output.UseMailFormat)
			{
				foreach (DatabaseConfiguration.MailFormatColumn column in MailFormatColumns(output))
					columns.Add(new KeyValuePair<string, int>(column.ColumnName, column.MaxColumnWidth));
			}
			return columns;
		}

		/// <summary>
		/// The output row of an address, in the order of GetOutputColumns. A corrected address gives
		/// its corrected mappings; one passed at postcode level only its postcode and what follows
		/// it; a failed one its source values.
		/// </summary>
		protected List<string> GetOutputRow(Configuration config, Address address, API api, bool appendTigerColumns)
		{
			DatabaseConfiguration.OutputConfiguration output = config.DatabaseSettings.OutputSettings;
			List<string> values = new List<string>();
			values.Add(address.UniqueRef);
			Scorer.PassingLevels level = address.ScoreInfo.PassingLevel;
			bool corrected = level == Scorer.PassingLevels.Address || level == Scorer.PassingLevels.Individual;
			foreach (OutputColumn column in output.OutputColumns)
			{
				if (column.ColumnName == FieldDictionary.AddressingEngineColumnName)
					values.Add(APIConverter.APIToString(api));
				else if (column.ColumnName == FieldDictionary.ErrorCodeColumnName)
					values.Add(address.GetOutputElement(FieldDictionary.AddressField.ErrorCode));
				else if (column.ColumnName == FieldDictionary.AddressScoreColumnName)
					values.Add(address.GetOutputElement(FieldDictionary.AddressField.Score));
				else if (column.ColumnName == FieldDictionary.PafFlagColumnName)
					values.Add(corrected ? "Y" : "N");
				else if (column.ColumnName == FieldDictionary.PafDescColumnName)
					values.Add(level.ToString());
				else if (column.ColumnName == FieldDictionary.PafDescExtraColumnName)
					values.Add(address.ScoreInfo.VerifiedLevel.ToString());
				else if (column.ColumnName == FieldDictionary.UpdateLevelColumnName)
					values.Add(address.ScoreInfo.ScoreLevel.ToString());
				else if (column.ColumnName == FieldDictionary.NameScoreColumnName)
					values.Add(address.GetOutputElement(FieldDictionary.AddressField.NameScore));
				else if (column.ColumnName == FieldDictionary.NameFlagsColumnName)
					values.Add(address.GetOutputElement(FieldDictionary.AddressField.NameFlags));
				else if (corrected)
					values.Add(GetAllCorrectedMappings(address, column));
				else if (level == Scorer.PassingLevels.Postcode)
					values.Add(GetCorrectedMappingsExclude(address, column, FieldDictionary.AddressField.Address1, FieldDictionary.AddressField.Postcode));
				else
					values.Add(address.GetInputElement(column.SourceMapping.ToLower()));
			}

			if (appendTigerColumns)
			{
				foreach (var tiger in config.DatatechSettings.TigerData.TigerDataColumns)
				{
					if (tiger.Value.Enabled)
						values.Add(Truncate(address.OutputTigerData ? address.GetOutputElement("TIGER_" + tiger.Key) : "", tiger.Value.ColumnWidth));
				}
			}

			if (output.UseMailFormat)
			{
				// The non-empty address lines, town and county, corrected or from the source, then
				// the postcode.
				List<string> lines = new List<string>();
				if (corrected)
				{
					for (FieldDictionary.AddressField field = FieldDictionary.AddressField.Address1; field <= FieldDictionary.AddressField.Address12; field++)
						lines.Add(address.GetOutputElement(field));
					lines.Add(address.GetOutputElement(FieldDictionary.AddressField.Town));
					lines.Add(address.GetOutputElement(FieldDictionary.AddressField.Region));
				}
				else
				{
					foreach (string name in new[] { "organisation", "address1", "address2", "address3", "address4", "address5", "address6", "address7", "address8", "town", "county" })
						lines.Add(address.GetInputElement(name));
				}
				lines.RemoveAll(string.IsNullOrEmpty);
				DatabaseConfiguration.MailFormatColumn[] columns = MailFormatColumns(output);
				for (int i = 0; i < 5; i++)
					values.Add(Truncate(i < lines.Count ? lines[i] : "", columns[i].MaxColumnWidth));
				string postcode = level == Scorer.PassingLevels.None ? address.GetInputElement("postcode", "zip") : address.GetOutputElement(FieldDictionary.AddressField.Postcode);
				values.Add(Truncate(postcode, columns[5].MaxColumnWidth));
			}
			return values;
		}

		private static DatabaseConfiguration.MailFormatColumn[] MailFormatColumns(DatabaseConfiguration.OutputConfiguration output)
		{
			DatabaseConfiguration.MailFormatColumns mail = output.MailFormatOutputColumns;
			return new[] { mail.Address1Column, mail.Address2Column, mail.Address3Column, mail.Address4Column, mail.Address5Column, mail.PostcodeColumn };
		}

		protected static string Truncate(string value, int width)
		{
			return width > 0 && value.Length > width ? value.Substring(0, width) : value;
		}
	}
}
