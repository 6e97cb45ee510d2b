using System;
using System.Text;
using System.Data;
using System.Collections.Generic;

using addressing.Core;
using addressing.APIConfiguration;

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

			if ((noOtherFields || (first && !fullAddressField)) || noOtherFields == true)
			{
				return address.GetInputElement(outputColumn.SourceMapping.ToLower());
			}
			else
			{
				return sb.ToString();
			}
		}
	}
}
