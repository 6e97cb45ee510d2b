/*
 * Builds the program's settings from an XML configuration, given either as a file path or as XML
 * text, into one Configuration object. Load parses the document and hands it to LoadConfiguration.
 * For a non-server instance, LoadConfiguration first fills new progress-logging and database
 * settings, then fills the common and the three per-API settings objects from the apiSettings
 * element, and finally reads fatal record IDs from a text file beside the executable. The per-API
 * objects exist from construction and are updated in place, so where a reader falls back to the
 * current value, a missing element keeps what was there before. Database settings must load before
 * the GB settings, which add name columns to the output column list.
 */
namespace addressing
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Data;
    using System.Drawing;
    using addressing.Core;
    using addressing.Scoring;
    using System.Collections.Generic;
    using System.Linq;

    namespace APIConfiguration
    {
        /// <summary>
        /// Holds every settings group for one run. The server flag set at construction decides
        /// whether database and progress-logging settings are loaded at all, and Load must be
        /// called before any setting carries values from the XML.
        /// </summary>
        public class Configuration
        {
            /// <summary>
            /// Tells Load how to treat its string argument. Unknown makes Load do nothing, so all
            /// settings keep their constructed state and DatabaseSettings stays null.
            /// </summary>
            public enum LoadTypes
            {
                Unknown,
                FilePath,
                XmlString
            }

            /// <summary>
            /// When true, LoadConfiguration skips the progressLoggingSettings and databaseSettings
            /// elements, which leaves DatabaseSettings and ProgressLoggingSettings null; the GB
            /// loader checks for that null before it adds name columns.
            /// </summary>
            private readonly bool m_isServer;
            private readonly bool m_isRespawn;

            // Passed in from respawn parameter
            public bool IsRespawn
            {
                get { return m_isRespawn; }
            }

            /// <summary>
            /// Replaced by a fresh object on each non-server load, so tables and columns from an
            /// earlier load do not carry over; it is null until then, and on a server it is never
            /// set.
            /// </summary>
            private DatabaseConfiguration m_databaseSettings;

            public DatabaseConfiguration DatabaseSettings
            {
                get { return m_databaseSettings; }
            }

            /// <summary>
            /// Created once with the instance and filled in place by each load, so a caller holding
            /// this reference sees the values of later loads.
            /// </summary>
            private readonly CommonAPISettings m_commonAPISettings = new CommonAPISettings();

            public CommonAPISettings CommonAPISettings
            {
                get { return m_commonAPISettings; }
            }

            /// <summary>
            /// Like the other per-API objects it is never replaced; GetBaseConfigurationSettings
            /// hands out this same object for API.UK.
            /// </summary>
            private readonly GBConfiguration m_gbSettings = new GBConfiguration();

            public GBConfiguration GBSettings
            {
                get { return m_gbSettings; }
            }

            /// <summary>
            /// The object GetBaseConfigurationSettings returns for API.US.
            /// </summary>
            private readonly DatatechConfiguration m_datatechSettings = new DatatechConfiguration();

            public DatatechConfiguration DatatechSettings
            {
                get { return m_datatechSettings; }
            }

            /// <summary>
            /// The object GetBaseConfigurationSettings returns for API.International.
            /// </summary>
            private readonly WelleraConfiguration m_welleraSettings = new WelleraConfiguration();

            public WelleraConfiguration WelleraSettings
            {
                get { return m_welleraSettings; }
            }

            /// <summary>
            /// Like the database settings, this is created only by a non-server load and is null
            /// otherwise.
            /// </summary>
            private ProgressLoggingConfiguration m_progressLoggingSettings;

            public ProgressLoggingConfiguration ProgressLoggingSettings
            {
                get { return m_progressLoggingSettings; }
            }

            /// <summary>
            /// Its FatalIDs list is appended to by LoadConfiguration from fatalrecord.txt, not from
            /// the XML.
            /// </summary>
            private readonly DebugConfiguration m_debugSettings = new DebugConfiguration();

            public DebugConfiguration DebugSettings
            {
                get { return m_debugSettings; }
            }

            /// <summary>
            /// Only records the two flags; no settings are read until Load is called.
            /// </summary>
            public Configuration(bool isServer, bool isRespawn)
            {
                m_isServer = isServer;
                m_isRespawn = isRespawn;
            }

            /// <summary>
            /// The string is a path or XML text, depending on loadType. The stats object is passed
            /// through to the scorers the API loaders build, and multipleAddressingEngines decides
            /// whether an engine column is appended to the output columns.
            /// </summary>
            public void Load(string filePathOrSourceXmlString, LoadTypes loadType, Statistics stats, bool multipleAddressingEngines)
            {
                switch (loadType)
                {
                    case LoadTypes.Unknown:
                        break;
                    // The file is opened read-only, and the stream stays open until
                    // LoadConfiguration returns or throws; it is then disposed.
                    case LoadTypes.FilePath:
                        using (FileStream fs = new FileStream(filePathOrSourceXmlString, FileMode.Open, FileAccess.Read))
                        {
                            var doc = ConfigurationFileReader.LoadDocument(fs);
                            LoadConfiguration(doc, stats, multipleAddressingEngines);
                        }
                        break;
                    case LoadTypes.XmlString:
                        // Same route as FilePath, but the XML text is parsed directly with no file
                        // access.
                        var xmlDoc = ConfigurationFileReader.LoadDocument(filePathOrSourceXmlString);
                        LoadConfiguration(xmlDoc, stats, multipleAddressingEngines);
                        break;
                }
            }
            
            /// <summary>
            /// find the process for the current process.
            /// And return the folder that contains it.
            /// </summary>
            public static string GetCurrentFolder()
            {
                // MainModule is the executable of the running process, so the result is the folder
                // where the host program lives, not the working directory.
                string fullName = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
                string folder = Path.GetDirectoryName(fullName);
                return folder;
            }

            /// <summary>
            /// Supplies the folder behind the default file paths for bulk import, cloud batch and
            /// progress files. It returns a temp subfolder of the folder named by a registry key's
            /// default value, or the system temp path when that key does not exist.
            /// </summary>
            public static string GetTempFolder()
            {
                string keyName;
                // IntPtr.Size is 8 in a 64-bit process, and that branch reads the key under
                // Wow6432Node, where entries of the 32-bit registry view are kept.
                if (IntPtr.Size == 8)
                {
                    keyName = @"SOFTWARE\Wow6432Node\matchIT SQL";
                }
                else
                {
                    keyName = @"SOFTWARE\matchIT SQL";
                }
                
                // The key is opened for reading under HKEY_LOCAL_MACHINE and disposed after use;
                // GetValue("") reads the key's unnamed default value.
                using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyName))
                {
                    if (key != null)
                        return Path.Combine(key.GetValue("").ToString(), "temp");
                    else
                        return Path.GetTempPath();
                }
            }

            /// <summary>
            /// Maps an API value to its settings object: UK to GBSettings, US to DatatechSettings
            /// and International to WelleraSettings. Any other value, such as API.Unknown, reaches
            /// the default branch and throws, so callers never receive null.
            /// </summary>
            public APIConfiguration GetBaseConfigurationSettings(API api)
            {
                APIConfiguration cfg;

                switch (api)
                {
                    case API.UK:
                        cfg = m_gbSettings;
                        break;
                    case API.US:
                        cfg = m_datatechSettings;
                        break;
                    case API.International:
                        cfg = m_welleraSettings;
                        break;
                    default:
                        cfg = null;
                        break;
                }

                if (cfg == null)
                    throw new Exception("Invalid API type.");

                return cfg;
            }

            private void LoadConfiguration(XmlDocument configurationFile, Statistics stats, bool multipleAddressingEngines)
            {
                // Only a non-server load reads progress logging and database settings. Both
                // objects are recreated here, so a repeated load starts them empty.
                if (m_isServer == false)
                {
                    m_progressLoggingSettings = new ProgressLoggingConfiguration();
                    XmlNode node = ConfigurationFileReader.SelectNode(configurationFile.DocumentElement, "progressLoggingSettings");
                    LoadProgressLoggingSettings(node);

                    m_databaseSettings = new DatabaseConfiguration();
                    XmlNode databaseSettingsNode = ConfigurationFileReader.SelectNode(configurationFile.DocumentElement, "databaseSettings");
                    LoadDatabaseSettings(databaseSettingsNode, multipleAddressingEngines);
                }

                // All four API loaders read the same apiSettings node. LoadCommonAPISettings runs
                // outside any try block, so its parse errors surface without a section prefix.
                var apiSettingsNode = ConfigurationFileReader.SelectNode(configurationFile.DocumentElement, "apiSettings");
                LoadCommonAPISettings(apiSettingsNode);
                LoadGBGroupAPISettings(apiSettingsNode, stats);
                LoadDatatechAPISettings(apiSettingsNode, stats);
                LoadWelleraAPISettings(apiSettingsNode, stats);

                // The text of this file has its spaces removed and is split on commas, so "12,
                // 34,56" gives "12", "34" and "56", and an empty file gives one empty entry.
                // AddRange appends to whatever FatalIDs already holds.
                var currentFolder = GetCurrentFolder();
                if (File.Exists(Path.Combine(currentFolder, "fatalrecord.txt")))
                {
                    using (StreamReader file = new StreamReader(Path.Combine(currentFolder, "fatalrecord.txt")))
                    {
                        m_debugSettings.FatalIDs.AddRange(file.ReadToEnd().Replace(" ","").Split(','));
                    }
                }
            }

            /// <summary>
            /// Fills m_databaseSettings in three stages: database type and connection, then source
            /// tables and columns, then output columns. After the configured output columns it
            /// appends fixed columns in this order: addressing engine (only with multiple engines),
            /// error code, address score, the PAF flag, description and extra description columns
            /// as enabled, then update level. Any failure is rethrown as a new exception that keeps
            /// only the original message, behind a database-settings prefix; the original type and
            /// stack trace are not kept.
            /// </summary>
            private void LoadDatabaseSettings(XmlNode databaseSettingsNode, bool multipleAddressingEngines)
            {
                try
                {
                    string databaseType = ConfigurationFileReader.GetStringAttributeValue(databaseSettingsNode, "databaseType");
                    // ToLower makes the match case-insensitive, so "SQLServer" and "sqlserver"
                    // both select SQL Server; any other value throws.
                    switch (databaseType.ToLower())
                    {
                        case "sqlserver":
                            m_databaseSettings.DatabaseType = DatabaseConfiguration.DatabaseTypes.SQLServer;
                            break;
                        case "foxprodbf":
                            m_databaseSettings.DatabaseType = DatabaseConfiguration.DatabaseTypes.FoxProDBF;
                            break;
                        default:
                            throw new Exception(string.Format("Unknown database type '{0}' defined in databaseSettings node.", databaseType));
                    }

                    // The XmlNode indexer returns the first child element with that name, or null
                    // when there is none.
                    XmlNode sourceSettings = databaseSettingsNode["sourceSettings"];
                    XmlNode outputSettings = databaseSettingsNode["outputSettings"];

                    string connString = ConfigurationFileReader.GetStringAttributeValue(databaseSettingsNode, "connectionString", "value");
                    // The encrypted flag defaults to false, so a plain connection string needs no
                    // attribute. When the flag is true, the stored value is passed through
                    // Utils.DecryptConnectionString before it is kept.
                    bool isEncrypted = ConfigurationFileReader.GetOptionalBooleanAttributeValue(databaseSettingsNode, "connectionString", "encrypted", false);
                    if (isEncrypted)
                        connString = Utils.DecryptConnectionString(connString);

                    m_databaseSettings.ConnectionString = connString;
                    m_databaseSettings.BulkImportFilePath = ConfigurationFileReader.GetOptionalStringAttributeValue(databaseSettingsNode, "bulkImportFilePath", "value", string.Empty);

                    // An empty or missing bulkImportFilePath falls back to Import.txt in the
                    // folder from GetTempFolder.
                    if (string.IsNullOrEmpty(m_databaseSettings.BulkImportFilePath))
                        m_databaseSettings.BulkImportFilePath = Path.Combine(GetTempFolder(), "Import.txt");

                    ///////////////////////////////////////////////////////
                    //////      Table definitions
                    ///////////////////////////////////////////////////////
                    var sourceTables = ConfigurationFileReader.GetChildNodes(sourceSettings, "sourceTables");
                    // Counts tables that have no join. The check after each table allows at most
                    // one such table, so the error is raised at the second one; a configuration
                    // with no such table gets through this loop.
                    int mainTablesFound = 0;
                    foreach (XmlNode table in sourceTables)
                    {
                        // Only child elements named table are read; other children of sourceTables
                        // are ignored.
                        if (table.Name == "table")
                        {
                            Table newTable = new Table();

                            // Each of these attributes becomes null when absent, and the checks
                            // below rely on that null to detect a missing name, uniqueRef or join
                            // setting.
                            newTable.TableName = ConfigurationFileReader.GetAttribute(table, "name") != null ? ConfigurationFileReader.GetAttribute(table, "name").Value : null;
                            newTable.UniqueRefColumn = ConfigurationFileReader.GetAttribute(table, "uniqueRef") != null ? ConfigurationFileReader.GetAttribute(table, "uniqueRef").Value : null;
                            newTable.JoinToTableName = ConfigurationFileReader.GetAttribute(table, "join") != null ? ConfigurationFileReader.GetAttribute(table, "join").Value : null;
                            newTable.JoinToTableColumn = ConfigurationFileReader.GetAttribute(table, "joinColumn") != null ? ConfigurationFileReader.GetAttribute(table, "joinColumn").Value : null;
                            // The hints are wrapped ready for SQL, so tableHints="NOLOCK" becomes
                            // "WITH (NOLOCK)"; with no attribute, TableHints stays null.
                            newTable.TableHints = ConfigurationFileReader.GetAttribute(table, "tableHints") != null ? string.Format("WITH ({0})", ConfigurationFileReader.GetAttribute(table, "tableHints").Value) : null;
                            // The join type is upper-cased before the allowed-list check below, so
                            // "inner" is accepted as INNER; a missing attribute defaults to LEFT.
                            newTable.JoinType = ConfigurationFileReader.GetAttribute(table, "joinType") != null ? ConfigurationFileReader.GetAttribute(table, "joinType").Value.ToUpper() : "LEFT";

                            // Every child of the table element is read as a condition. The column
                            // name comes from columnName when that attribute is present, and from
                            // name otherwise; isEqualTo, value and isIntegerType are read from
                            // every child.
                            var conditions = ConfigurationFileReader.GetChildNodes(table, "");
                            foreach (XmlNode condition in conditions)
                            {
                                Table.Condition newCondition = new Table.Condition();

                                if (condition.Attributes["columnName"] != null)
                                    newCondition.name = ConfigurationFileReader.GetStringAttributeValue(condition, "columnName");
                                else
                                    newCondition.name = ConfigurationFileReader.GetStringAttributeValue(condition, "name");

                                newCondition.isEqualTo = ConfigurationFileReader.GetBooleanAttributeValue(condition, "isEqualTo");
                                newCondition.value = ConfigurationFileReader.GetStringAttributeValue(condition, "value");
                                newCondition.isIntegerType = ConfigurationFileReader.GetBooleanAttributeValue(condition, "isIntegerType");

                                // Children named joinCondition go to JoinConditions and children
                                // named whereCondition go to WhereConditions; any other child is
                                // parsed and then dropped.
                                switch (condition.Name)
                                {
                                    case "joinCondition":
                                        newTable.JoinConditions.Add(newCondition);
                                        break;
                                    case "whereCondition":
                                        newTable.WhereConditions.Add(newCondition);
                                        break;
                                    default:
                                        break;
                                }
                            }

                            // Validation runs after the conditions are read and before the table
                            // is added, so a table that fails never reaches SourceSettings.Tables.
                            if (newTable.TableName == null)
                            {
                                throw new Exception("Configuration Error - There is a table definition in the configuration with no 'name' attribute specified.  All Table definitions must have a 'name' attribute.");
                            }
                            if (newTable.UniqueRefColumn == null)
                            {
                                throw new Exception("Configuration Error - There is a table definition in the configuration with no 'uniqueref' attribute specified.  All Table definitions must have a 'uniqueref' attribute.");
                            }
                            // join and joinColumn must come as a pair. A table with both is a
                            // joined table, and a table with neither counts as the main table.
                            if ((newTable.JoinToTableName != null) && ((newTable.JoinToTableColumn == null)))
                            {
                                throw new Exception("Configuration Error - '" + newTable.TableName + "' definition - 'join' and 'joincolumn' must either both be defined or not at all");
                            }
                            if ((newTable.JoinToTableName == null) && ((newTable.JoinToTableColumn != null)))
                            {
                                throw new Exception("Configuration Error - '" + newTable.TableName + "' definition - 'join' and 'joincolumn' must either both be defined or not at all");
                            }
                            if ((newTable.JoinToTableName == null) && ((newTable.JoinToTableColumn == null)))
                            {
                                // this is the primary table definition - the only table that doesn't have a JoinTable specified...
                                mainTablesFound++;
                            }
                            if (mainTablesFound > 1)
                            {
                                throw new Exception("More than 1 source table has been defined without a Join Table - only one main table (without a Join Table specified) should exist.  Please check the configuration.");
                            }

                            // This is compared against the upper-cased JoinType, so the check
                            // ignores case; FULL or CROSS, for instance, are rejected.
                            string[] allowedJoinTypes = { "INNER", "LEFT", "RIGHT" };

                            if (Array.IndexOf(allowedJoinTypes, newTable.JoinType) == -1)
                            {
                                throw new Exception("Configuration Error - '" + newTable.TableName + "' definition - the specified 'joinType' is not permitted - please use either INNER, LEFT or RIGHT");
                            }

                            m_databaseSettings.SourceSettings.Tables.Add(newTable);
                        }
                    }
                    ////////////////////////////////////////////
                    //      End Table Definitions
                    ////////////////////////////////////////////

                    
                    ///////////////////////////////////////////////////////
                    //      Source Columns
                    ///////////////////////////////////////////////////////
                    var sourceColumns = ConfigurationFileReader.GetChildNodes(sourceSettings, "sourceColumns");

                    // As with tables, only children named column are taken.
                    foreach (XmlNode col in sourceColumns)
                    {
                        if (col.Name == "column")
                        {
                            SourceColumn column = new SourceColumn();
                            // tableName is optional; when it is absent, the table is taken from
                            // the column name itself.
                            column.TableName = ConfigurationFileReader.GetOptionalStringAttributeValue(col, "tableName", null);
                            column.ColumnName = ConfigurationFileReader.GetStringAttributeValue(col, "columnName");
                            column.AddressType = ConfigurationFileReader.GetStringAttributeValue(col, "addressType");

                            // For example, "dbo.Customers.Address1" splits at the last dot into
                            // table "dbo.Customers" and column "Address1". A name with no dot
                            // (index -1) or one starting with a dot (index 0) throws, because no
                            // table name can be taken from it.
                            if (column.TableName == null)
                            {
                                // support the old format of specifying column names - table.column
                                var tableNameIndex = column.ColumnName.LastIndexOf('.');
                                if (tableNameIndex < 1)
                                    throw new Exception("Table name missing from column " + column.ColumnName);
                                column.TableName = column.ColumnName.Substring(0, tableNameIndex);
                                column.ColumnName = column.ColumnName.Substring(tableNameIndex + 1);
                            }

                            m_databaseSettings.SourceSettings.Columns.Add(column);
                        }
                    }
                    ///////////////////////////////////////////////////////
                    //      Source Column - End
                    ///////////////////////////////////////////////////////


                    m_databaseSettings.OutputSettings.OutputTableName = ConfigurationFileReader.GetStringAttributeValue(outputSettings, "outputTable", "tableName");

                    m_databaseSettings.OutputSettings.OutputPafFlag = ConfigurationFileReader.GetOptionalBooleanAttributeValue(outputSettings, "enablePafFlagOutput", "value", true);
                    m_databaseSettings.OutputSettings.OutputPafDesc = ConfigurationFileReader.GetOptionalBooleanAttributeValue(outputSettings, "enablePafDescOutput", "value", true);
                    m_databaseSettings.OutputSettings.OutputPafDescExtra = ConfigurationFileReader.GetOptionalBooleanAttributeValue(outputSettings, "enablePafDescExtraOutput", "value", false);

                    // useMailingFormat is an attribute of the same outputTable element. Only when
                    // it is true are the six mailing columns and their widths read.
                    m_databaseSettings.OutputSettings.UseMailFormat = ConfigurationFileReader.GetOptionalBooleanAttributeValue(outputSettings, "outputTable", "useMailingFormat", false);
                    if (m_databaseSettings.OutputSettings.UseMailFormat)
                    {
                        XmlNode mailFormatNode = outputSettings["mailingFormatColumns"];
                        m_databaseSettings.OutputSettings.MailFormatOutputColumns.Address1Column.ColumnName = ConfigurationFileReader.GetStringAttributeValue(mailFormatNode, "address1", "columnName");
                        // Convert.ToInt16 limits each width to -32768..32767. Text that is not a
                        // number, or that falls outside that range, throws and is reported with
                        // the database-settings prefix.
                        m_databaseSettings.OutputSettings.MailFormatOutputColumns.Address1Column.MaxColumnWidth = Convert.ToInt16(ConfigurationFileReader.GetStringAttributeValue(mailFormatNode, "address1", "maxColumnWidth"));
                        m_databaseSettings.OutputSettings.MailFormatOutputColumns.Address2Column.ColumnName = ConfigurationFileReader.GetStringAttributeValue(mailFormatNode, "address2", "columnName");
                        m_databaseSettings.OutputSettings.MailFormatOutputColumns.Address2Column.MaxColumnWidth = Convert.ToInt16(ConfigurationFileReader.GetStringAttributeValue(mailFormatNode, "address2", "maxColumnWidth"));
                        m_databaseSettings.OutputSettings.MailFormatOutputColumns.Address3Column.ColumnName = ConfigurationFileReader.GetStringAttributeValue(mailFormatNode, "address3", "columnName");
                        m_databaseSettings.OutputSettings.MailFormatOutputColumns.Address3Column.MaxColumnWidth = Convert.ToInt16(ConfigurationFileReader.GetStringAttributeValue(mailFormatNode, "address3", "maxColumnWidth"));
                        m_databaseSettings.OutputSettings.MailFormatOutputColumns.Address4Column.ColumnName = ConfigurationFileReader.GetStringAttributeValue(mailFormatNode, "address4", "columnName");
                        m_databaseSettings.OutputSettings.MailFormatOutputColumns.Address4Column.MaxColumnWidth = Convert.ToInt16(ConfigurationFileReader.GetStringAttributeValue(mailFormatNode, "address4", "maxColumnWidth"));
                        m_databaseSettings.OutputSettings.MailFormatOutputColumns.Address5Column.ColumnName = ConfigurationFileReader.GetStringAttributeValue(mailFormatNode, "address5", "columnName");
                        m_databaseSettings.OutputSettings.MailFormatOutputColumns.Address5Column.MaxColumnWidth = Convert.ToInt16(ConfigurationFileReader.GetStringAttributeValue(mailFormatNode, "address5", "maxColumnWidth"));
                        m_databaseSettings.OutputSettings.MailFormatOutputColumns.PostcodeColumn.ColumnName = ConfigurationFileReader.GetStringAttributeValue(mailFormatNode, "postcode", "columnName");
                        m_databaseSettings.OutputSettings.MailFormatOutputColumns.PostcodeColumn.MaxColumnWidth = Convert.ToInt16(ConfigurationFileReader.GetStringAttributeValue(mailFormatNode, "postcode", "maxColumnWidth"));
                    }

                    // Reset before the loop so the flag reflects only this load's columns; it
                    // becomes true when any corrected mapping maps to the Organization field.
                    m_databaseSettings.OutputSettings.CompanyDefinedInOutput = false;

                    var outputColumns = ConfigurationFileReader.GetChildNodes(outputSettings, "outputColumns");
                    foreach (XmlNode col in outputColumns)
                    {
                        if (col.Name == "column")
                        {
                            OutputColumn outputColumn = new OutputColumn();
                            outputColumn.ColumnName = ConfigurationFileReader.GetStringAttributeValue(col, "columnName");
                            // correctedMappings is a comma-separated list, so "Address1, Town"
                            // gives two mappings, each trimmed before it is stored. An empty
                            // segment, as in "Address1,,Town" or a trailing comma, throws.
                            string[] mappings = ConfigurationFileReader.GetStringAttributeValue(col, "correctedMappings").Split(',');
                            foreach (string mapping in mappings)
                            {
                                if (mapping.Length > 0)
                                {
                                    outputColumn.CorrectedMappings.Add(mapping.Trim());

                                    // FieldDictionary.MapAddressField turns the trimmed text into
                                    // a field value; only the Organization result has any effect
                                    // here.
                                    var addressField = FieldDictionary.MapAddressField(mapping.Trim());
                                    if(addressField == FieldDictionary.AddressField.Organization)
                                    {
                                        m_databaseSettings.OutputSettings.CompanyDefinedInOutput = true;
                                    }
                                }
                                else
                                {
                                    throw new Exception("Corrected mapping cannot be blank for output column: '" + outputColumn.ColumnName + "'");
                                }
                            }
                            // sourceMapping is read after the corrected mappings, so a column with
                            // a blank mapping fails before this attribute is looked at.
                            outputColumn.SourceMapping = ConfigurationFileReader.GetStringAttributeValue(col, "sourceMapping");

                            m_databaseSettings.OutputSettings.OutputColumns.Add(outputColumn);
                        }
                    }

                    // From here on, fixed columns are appended after all configured columns, so
                    // their position in OutputColumns does not depend on the XML. They carry only
                    // a column name and no mappings.
                    if (multipleAddressingEngines)
                    {
                        var addressEngineCol = new OutputColumn();
                        addressEngineCol.ColumnName = FieldDictionary.AddressingEngineColumnName;
                        m_databaseSettings.OutputSettings.OutputColumns.Add(addressEngineCol);
                    }

                    // The error code and address score columns are appended on every load,
                    // whatever the flags say.
                    var errCodeCol = new OutputColumn();
                    errCodeCol.ColumnName = FieldDictionary.ErrorCodeColumnName;
                    m_databaseSettings.OutputSettings.OutputColumns.Add(errCodeCol);

                    var addressScoreCol = new OutputColumn();
                    addressScoreCol.ColumnName = FieldDictionary.AddressScoreColumnName;
                    m_databaseSettings.OutputSettings.OutputColumns.Add(addressScoreCol);

                    if (m_databaseSettings.OutputSettings.OutputPafFlag)
                    {
                        var pafFlagCol = new OutputColumn();
                        pafFlagCol.ColumnName = FieldDictionary.PafFlagColumnName;
                        m_databaseSettings.OutputSettings.OutputColumns.Add(pafFlagCol);
                    }

                    if (m_databaseSettings.OutputSettings.OutputPafDesc)
                    {
                        var pafDescCol = new OutputColumn();
                        pafDescCol.ColumnName = FieldDictionary.PafDescColumnName;
                        m_databaseSettings.OutputSettings.OutputColumns.Add(pafDescCol);
                    }

                    if (m_databaseSettings.OutputSettings.OutputPafDescExtra)
                    {
                        var pafDescExtraCol = new OutputColumn();
                        pafDescExtraCol.ColumnName = FieldDictionary.PafDescExtraColumnName;
                        m_databaseSettings.OutputSettings.OutputColumns.Add(pafDescExtraCol);
                    }

                    // Update level is the last column this method adds; the GB loader may add name
                    // score and name flags columns after it.
                    OutputColumn updateLevelCol = new OutputColumn();
                    updateLevelCol.ColumnName = FieldDictionary.UpdateLevelColumnName;
                    m_databaseSettings.OutputSettings.OutputColumns.Add(updateLevelCol);

                    // Missing progressTable or faultsTable elements fall back to dbo.Progress and
                    // dbo.Faults.
                    m_databaseSettings.OutputSettings.ProgressTableName = ConfigurationFileReader.GetOptionalStringAttributeValue(outputSettings, "progressTable", "tableName", "dbo.Progress");
                    m_databaseSettings.OutputSettings.FaultsTableName = ConfigurationFileReader.GetOptionalStringAttributeValue(outputSettings, "faultsTable", "tableName", "dbo.Faults");

                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format("An error occured loading the database configuration settings - {0}", ex.Message));
                }

            }

            /// <summary>
            /// Sets the default API from defaultRegion, a fixed address line delimiter and the
            /// thread count. There is no try block here, so a bad threadCount escapes from
            /// LoadConfiguration with its own exception.
            /// </summary>
            private void LoadCommonAPISettings(XmlNode apiSettingsNode)
            {
                var defaultRegion = ConfigurationFileReader.GetOptionalStringAttributeValue(apiSettingsNode, "defaultRegion", "value", "");
                if (!string.IsNullOrEmpty(defaultRegion))
                {
                    // The check is case-sensitive, so only "UK" and "US" pass and International
                    // cannot be the default; the ignore-case parse that follows only ever sees
                    // these two names.
                    if (defaultRegion != "UK" && defaultRegion != "US")
                    {
                        throw new Exception(string.Format("Invalid value for defaultRegion: {0}", defaultRegion));
                    }
                    m_commonAPISettings.DefaultAPI = (API)Enum.Parse(typeof(API), defaultRegion, true);
                }
                else
                {
                    // A missing or empty defaultRegion gives API.Unknown, which
                    // GetBaseConfigurationSettings rejects if it is passed in.
                    m_commonAPISettings.DefaultAPI = API.Unknown;
                }

                // The delimiter cannot be configured; every load sets it to a comma.
                m_commonAPISettings.AddressLineDelimiter = ",";

                // Defaults to 1 when threadCount is absent; Convert.ToInt32 throws on text that is
                // not a whole number.
                m_commonAPISettings.ThreadCount = Convert.ToInt32(ConfigurationFileReader.GetOptionalStringAttributeValue(apiSettingsNode, "threadCount", "value", "1"));
            }

            /// <summary>
            /// Reads the GB settings from apiSettings, adds name columns when name correction is
            /// chosen, and builds a MatchcodeScorer from the thresholds and levels read here. Apart
            /// from the enabled flag, every value here is overwritten on each load, either by the
            /// configured value or by its fallback.
            /// </summary>
            private void LoadGBGroupAPISettings(XmlNode apiSettingsNode, Statistics stats)
            {
                try
                {
                    // overwrites previous value if present
                    System.Xml.XmlNode enabledNode = ConfigurationFileReader.SelectOptionalNode(apiSettingsNode, "enabledUK");
                    if (enabledNode != null)
                        m_gbSettings.Enabled = ConfigurationFileReader.GetBooleanAttributeValue(enabledNode, "value");

                    var processType = ConfigurationFileReader.GetOptionalStringAttributeValue(apiSettingsNode, "processType", "value", "AddressCorrection");
                    // Enum.Parse without an ignore-case argument is case-sensitive, so the text
                    // must match a ProcessTypes name exactly; an unknown name throws and is
                    // reported with the GB prefix.
                    m_gbSettings.ProcessType = (APIConfiguration.ProcessTypes)Enum.Parse(typeof(APIConfiguration.ProcessTypes), processType);
                    // This adds to the output columns built by LoadDatabaseSettings, so
                    // LoadConfiguration must load the database settings before the API settings.
                    // A server has no database settings.
                    if (m_databaseSettings != null && m_gbSettings.ProcessType == APIConfiguration.ProcessTypes.NameCorrection)
                    {
                        var nameScoreCol = new OutputColumn();
                        nameScoreCol.ColumnName = FieldDictionary.NameScoreColumnName;
                        m_databaseSettings.OutputSettings.OutputColumns.Add(nameScoreCol);

                        var nameFlagsCol = new OutputColumn();
                        nameFlagsCol.ColumnName = FieldDictionary.NameFlagsColumnName;
                        m_databaseSettings.OutputSettings.OutputColumns.Add(nameFlagsCol);
                    }

                    // capitalisePostTown, the keepNonPafData value, outputDefaultDPS and
                    // addressImprovement fall back to false, the other booleans here fall back to
                    // true, and referenceDatabase falls back to PAF.
                    m_gbSettings.CapitalisePostTown = ConfigurationFileReader.GetOptionalBooleanAttributeValue(apiSettingsNode, "capitalisePostTown", "value", false);
                    m_gbSettings.KeepNonPAFData = ConfigurationFileReader.GetOptionalBooleanAttributeValue(apiSettingsNode, "keepNonPafData", "value", false);
                    // above, within and PNR are further attributes on the same keepNonPafData
                    // element as value, and each defaults to true independently.
                    m_gbSettings.KeepNonPAFAbove = ConfigurationFileReader.GetOptionalBooleanAttributeValue(apiSettingsNode, "keepNonPafData", "above", true);
                    m_gbSettings.KeepNonPAFWithin = ConfigurationFileReader.GetOptionalBooleanAttributeValue(apiSettingsNode, "keepNonPafData", "within", true);
                    m_gbSettings.KeepNonPAFPNR = ConfigurationFileReader.GetOptionalBooleanAttributeValue(apiSettingsNode, "keepNonPafData", "PNR", true);
                    m_gbSettings.PreventCompanyUpdates = ConfigurationFileReader.GetOptionalBooleanAttributeValue(apiSettingsNode, "preventCompanyUpdates", "value", true);
                    m_gbSettings.ResubmitFailures = ConfigurationFileReader.GetOptionalBooleanAttributeValue(apiSettingsNode, "resubmitFailures", "value", true);
                    m_gbSettings.AdvancedFuzzy = ConfigurationFileReader.GetOptionalBooleanAttributeValue(apiSettingsNode, "advancedFuzzy", "value", true);
                    m_gbSettings.RemovePostcodeFromInputAddress = ConfigurationFileReader.GetOptionalBooleanAttributeValue(apiSettingsNode, "removePostcodeFromInputAddress", "value", true);
                    m_gbSettings.AKMatchTop = ConfigurationFileReader.GetOptionalBooleanAttributeValue(apiSettingsNode, "AKMatchTop", "value", true);
                    m_gbSettings.OutputDefaultDPS = ConfigurationFileReader.GetOptionalBooleanAttributeValue(apiSettingsNode, "outputDefaultDPS", "value", false);
                    m_gbSettings.ReferenceDatabase = ConfigurationFileReader.GetOptionalStringAttributeValue(apiSettingsNode, "referenceDatabase", "value", "PAF");
                    m_gbSettings.AddressImprovement = ConfigurationFileReader.GetOptionalBooleanAttributeValue(apiSettingsNode, "addressImprovement", "value", false);

                    // Thresholds are read as text and converted, defaulting to 50 for address and
                    // postcode and to 85 for name; non-numeric text throws.
                    int addressThreshold = Convert.ToInt32(ConfigurationFileReader.GetOptionalStringAttributeValue(apiSettingsNode, "scoreThresholds", "address", "50"));
                    int postcodeThreshold = Convert.ToInt32(ConfigurationFileReader.GetOptionalStringAttributeValue(apiSettingsNode, "scoreThresholds", "postcode", "50"));
                    int nameThreshold = Convert.ToInt32(ConfigurationFileReader.GetOptionalStringAttributeValue(apiSettingsNode, "scoreThresholds", "name", "85"));

                    // Levels stay as text, defaulting to Good for address and Partial for
                    // postcode, and are passed to the scorer unchanged.
                    string addressLevel = ConfigurationFileReader.GetOptionalStringAttributeValue(apiSettingsNode, "scoringLevels", "address", "Good");
                    string postcodeLevel = ConfigurationFileReader.GetOptionalStringAttributeValue(apiSettingsNode, "scoringLevels", "postcode", "Partial");
                    /* configured in the api config block as:
                    <scoringLevels>
                      <value address="Above Average" postcode="Partial"/>
                    </scoringLevels>
                    */

                    m_gbSettings.ScoreValidator = new MatchcodeScorer(stats, addressThreshold, postcodeThreshold, m_gbSettings.ProcessType, nameThreshold, addressLevel, postcodeLevel);

                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format("An error occured loading the settings for the GB Group API - {0}", ex.Message));
                }
            }

            /// <summary>
            /// Reads the US settings. Each option changes only when its element is present; then a
            /// DatatechScorer and the AddressCorrection process type are set on every load, and the
            /// optional TIGER column settings are read from the database output section.
            /// </summary>
            private void LoadDatatechAPISettings(XmlNode apiSettingsNode, Statistics stats)
            {
                try
                {
                    // overwrites previous value if present
                    System.Xml.XmlNode enabledNode = ConfigurationFileReader.SelectOptionalNode(apiSettingsNode, "enabledUS");
                    if (enabledNode != null)
                        m_datatechSettings.Enabled = ConfigurationFileReader.GetBooleanAttributeValue(enabledNode, "value");

                    System.Xml.XmlNode optionsNode = ConfigurationFileReader.SelectOptionalNode(apiSettingsNode, "processing");
                    // Processing is parsed case-sensitively against ProcessingTypes; an unknown
                    // name throws, and the whole section fails with the Datatech prefix.
                    if (optionsNode != null)
                        m_datatechSettings.Processing = (DatatechConfiguration.ProcessingTypes)Enum.Parse(typeof(DatatechConfiguration.ProcessingTypes), ConfigurationFileReader.GetStringAttributeValue(optionsNode, "value"));

                    optionsNode = ConfigurationFileReader.SelectOptionalNode(apiSettingsNode, "useMixed");
                    if (optionsNode != null)
                        m_datatechSettings.UseMixed = ConfigurationFileReader.GetBooleanAttributeValue(optionsNode, "value");
                    
                    optionsNode = ConfigurationFileReader.SelectOptionalNode(apiSettingsNode, "useAlias");
                    if (optionsNode != null)
                        m_datatechSettings.UseAlias = ConfigurationFileReader.GetBooleanAttributeValue(optionsNode, "value");

                    optionsNode = ConfigurationFileReader.SelectOptionalNode(apiSettingsNode, "companyZipLookup");
                    if (optionsNode != null)
                        m_datatechSettings.CompanyZipLookup = ConfigurationFileReader.GetBooleanAttributeValue(optionsNode, "value");

                    // The scorer and process type are set on every load, replacing any earlier
                    // ones.
                    m_datatechSettings.ScoreValidator = new DatatechScorer(stats);
                    m_datatechSettings.ProcessType = APIConfiguration.ProcessTypes.AddressCorrection;

                    // The path is resolved from the parent of apiSettings, so TIGERData is found
                    // under databaseSettings/outputSettings/outputColumns when both sections share
                    // that parent. This runs on a server too, even though databaseSettings is
                    // otherwise not loaded there.
                    XmlNode columnsNode = ConfigurationFileReader.SelectOptionalNode(apiSettingsNode.ParentNode, @"databaseSettings/outputSettings/outputColumns/TIGERData");

                    if (columnsNode != null)
                    {
                        // These three are attributes of the TIGERData element itself; enabled
                        // defaults to false and the other two default to true.
                        m_datatechSettings.TigerData.Enabled = ConfigurationFileReader.GetOptionalBooleanAttributeValue(columnsNode, "enabled", false);
                        m_datatechSettings.TigerData.OnlyCodeValidAddress = ConfigurationFileReader.GetOptionalBooleanAttributeValue(columnsNode, "onlyCodeValidAddress", true);
                        m_datatechSettings.TigerData.AppendDefaultPlus4 = ConfigurationFileReader.GetOptionalBooleanAttributeValue(columnsNode, "appendDefaultPlus4", true);

                        // Child column entries are read only when TIGER data is enabled; otherwise
                        // TigerDataColumns keeps its existing settings.
                        if (m_datatechSettings.TigerData.Enabled)
                        {
                            var children = ConfigurationFileReader.GetChildNodes(columnsNode, "");
                            foreach (XmlNode column in children)  // should be ok as there will never be a huge number of column definitions 
                            {
                                try
                                {
                                    // The element name is matched case-insensitively to
                                    // TIGERDataTypes. A name with no matching type, or a type
                                    // missing from TigerDataColumns, throws here, and the catch
                                    // skips only that child.
                                    var enumValue = (DatatechConfiguration.TIGERDataConfiguration.TIGERDataTypes)Enum.Parse(typeof(DatatechConfiguration.TIGERDataConfiguration.TIGERDataTypes), column.Name, true);

                                    // A column's enabled flag defaults to false, so listing a
                                    // child without an enabled attribute turns that column off.
                                    bool isEnabled = ConfigurationFileReader.GetOptionalBooleanAttributeValue(column, "enabled", false);
                                    m_datatechSettings.TigerData.TigerDataColumns[enumValue].Enabled = isEnabled;

                                    // The width changes only for a positive whole number: "40"
                                    // sets 40, while the "0" fallback or a negative or non-numeric
                                    // value keeps the existing width.
                                    string maxColumnWidth = ConfigurationFileReader.GetOptionalStringAttributeValue(column, "maxColumnWidth", "0");
                                    int width;
                                    if (int.TryParse(maxColumnWidth, out width) && width > 0)
                                        m_datatechSettings.TigerData.TigerDataColumns[enumValue].ColumnWidth = width;
                                }
                                catch
                                {
                                    //update not handled - just carry on..
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format("An error occured loading the settings for the Datatech API - {0}", ex.Message));
                }
            }

            /// <summary>
            /// Reads the International settings and builds a WelleraScorer from them. Most values
            /// fall back to the object's current value, so an absent element keeps the constructed
            /// default or the previous load's value. DefaultCountry and the cloud strings fall back
            /// to fixed values instead, so they are reset on each load.
            /// </summary>
            private void LoadWelleraAPISettings(XmlNode apiSettingsNode, Statistics stats)
            {
                try
                {
                    // overwrites previous value if present
                    System.Xml.XmlNode enabledNode = ConfigurationFileReader.SelectOptionalNode(apiSettingsNode, "enabledInt");
                    if (enabledNode != null)
                    {
                        m_welleraSettings.Enabled = ConfigurationFileReader.GetBooleanAttributeValue(enabledNode, "value");
                        // forUK and forUS are read only when enabledInt exists, and then default
                        // to false; without that element both keep their earlier values.
                        m_welleraSettings.EnabledForUK = ConfigurationFileReader.GetOptionalBooleanAttributeValue(apiSettingsNode, "enabledInt", "forUK", false);
                        m_welleraSettings.EnabledForUS = ConfigurationFileReader.GetOptionalBooleanAttributeValue(apiSettingsNode, "enabledInt", "forUS", false);
                    }

                    // Each fallback is the current value, so a missing element keeps the default
                    // set by WelleraConfiguration. The casing name is matched case-insensitively.
                    m_welleraSettings.OutputCasing = (WelleraConfiguration.OutputCasingType)Enum.Parse(typeof(WelleraConfiguration.OutputCasingType),
                        ConfigurationFileReader.GetOptionalStringAttributeValue(apiSettingsNode, "outputCasing", "value", m_welleraSettings.OutputCasing.ToString()), true);

                    // int.Parse throws on non-numeric text, and the whole section fails with the
                    // Wellera prefix.
                    m_welleraSettings.ConfidenceThreshold = int.Parse(
                        ConfigurationFileReader.GetOptionalStringAttributeValue(apiSettingsNode, "confidenceThreshold", "value", m_welleraSettings.ConfidenceThreshold.ToString()));

                    m_welleraSettings.MinimumMatchscore = int.Parse(ConfigurationFileReader.GetOptionalStringAttributeValue(apiSettingsNode, "minimumMatchscore", "value", m_welleraSettings.MinimumMatchscore.ToString()));

                    m_welleraSettings.MinimumPostcode = int.Parse(ConfigurationFileReader.GetOptionalStringAttributeValue(apiSettingsNode, "minimumPostcode", "value", m_welleraSettings.MinimumPostcode.ToString()));

                    m_welleraSettings.MinimumVerificationLevel = int.Parse(ConfigurationFileReader.GetOptionalStringAttributeValue(apiSettingsNode, "minimumVerificationLevel", "value", m_welleraSettings.MinimumVerificationLevel.ToString()));

                    // The null fallback means a missing element leaves the per-country table
                    // untouched. A non-empty value replaces the whole table rather than merging
                    // into it.
                    var verificationByCountry = ConfigurationFileReader.GetOptionalStringAttributeValue(apiSettingsNode, "minimumVerificationLevelPerCountry", "value", null);
                    if (!string.IsNullOrEmpty(verificationByCountry))
                    {
                        m_welleraSettings.MinimumVerificationLevelPerCountry = ParseMinimumVerificationLevels(verificationByCountry);
                    }

                    m_welleraSettings.FieldNameWeight = ConfigurationFileReader.GetOptionalStringAttributeValue(apiSettingsNode, "fieldNameWeight", "value", m_welleraSettings.FieldNameWeight);

                    m_welleraSettings.IntelligentScoring = ConfigurationFileReader.GetOptionalBooleanAttributeValue(apiSettingsNode, "intelligentScoring", "value", m_welleraSettings.IntelligentScoring);
                    m_welleraSettings.VerifyOrganization = ConfigurationFileReader.GetOptionalBooleanAttributeValue(apiSettingsNode, "verifyOrganization", "value", m_welleraSettings.VerifyOrganization);

                    // Unlike the values around it, DefaultCountry falls back to an empty string,
                    // not to its current value.
                    m_welleraSettings.DefaultCountry = ConfigurationFileReader.GetOptionalStringAttributeValue(apiSettingsNode, "defaultCountry", "value", string.Empty);

                    // SERP, CASS and AMAS are attributes of one certificationProcesses element,
                    // and each keeps its current value when absent.
                    m_welleraSettings.SERP = ConfigurationFileReader.GetOptionalBooleanAttributeValue(apiSettingsNode, "certificationProcesses", "SERP", m_welleraSettings.SERP);
                    m_welleraSettings.CASS = ConfigurationFileReader.GetOptionalBooleanAttributeValue(apiSettingsNode, "certificationProcesses", "CASS", m_welleraSettings.CASS);
                    m_welleraSettings.AMAS = ConfigurationFileReader.GetOptionalBooleanAttributeValue(apiSettingsNode, "certificationProcesses", "AMAS", m_welleraSettings.AMAS);

                    // Key, user name and password fall back to empty strings; the job name and
                    // expiration have fixed text fallbacks.
                    m_welleraSettings.CloudKey = ConfigurationFileReader.GetOptionalStringAttributeValue(apiSettingsNode, "cloudKey", "value", string.Empty);
                    m_welleraSettings.CloudUsername = ConfigurationFileReader.GetOptionalStringAttributeValue(apiSettingsNode, "cloudUsername", "value", string.Empty);
                    m_welleraSettings.CloudPassword = ConfigurationFileReader.GetOptionalStringAttributeValue(apiSettingsNode, "cloudPassword", "value", string.Empty);
                    m_welleraSettings.CloudJobname = ConfigurationFileReader.GetOptionalStringAttributeValue(apiSettingsNode, "cloudJobname", "value", "matchIT_job");
                    m_welleraSettings.CloudExpiration = ConfigurationFileReader.GetOptionalStringAttributeValue(apiSettingsNode, "cloudExpiration", "value", "4hours");
                    m_welleraSettings.CloudInputFile = ConfigurationFileReader.GetOptionalStringAttributeValue(apiSettingsNode, "cloudInput", "value", string.Empty);
                    // Empty or missing cloud input and output paths fall back to files in the
                    // folder from GetTempFolder.
                    if (string.IsNullOrEmpty(m_welleraSettings.CloudInputFile))
                        m_welleraSettings.CloudInputFile = Path.Combine(GetTempFolder(), "CloudBatchInput.txt");
                    
                    m_welleraSettings.CloudOutputFile = ConfigurationFileReader.GetOptionalStringAttributeValue(apiSettingsNode, "cloudOutput", "value", string.Empty);
                    if (string.IsNullOrEmpty(m_welleraSettings.CloudOutputFile))
                        m_welleraSettings.CloudOutputFile = Path.Combine(GetTempFolder(), "CloudBatchOutput.txt");

                    m_welleraSettings.CloudMode = ConfigurationFileReader.GetOptionalStringAttributeValue(apiSettingsNode, "cloudMode", "value", "mixed");

                    // Built after the verification levels are read, so the scorer receives this
                    // load's values; building it earlier would hand it the previous values.
                    m_welleraSettings.ScoreValidator = new WelleraScorer(
                        stats,
                        m_welleraSettings.IntelligentScoring,
                        m_welleraSettings.MinimumVerificationLevel,
                        m_welleraSettings.MinimumVerificationLevelPerCountry);
                    m_welleraSettings.ProcessType = APIConfiguration.ProcessTypes.AddressCorrection;
                }
                catch (Exception ex)
                {
                    throw new Exception(string.Format("An error occured loading the settings for the Wellera API - {0}", ex.Message));
                }
            }

            /// <summary>
            /// Parses text such as "GBR=10 USA=15" into a table that maps upper-cased three-letter
            /// country codes to minimum levels, here GBR to 10 and USA to 15. Parts are split on
            /// single spaces, so two spaces in a row give an empty part, which fails the pair
            /// check. Any malformed part throws, and the caller reports it with the Wellera prefix.
            /// </summary>
            private Dictionary<string, int> ParseMinimumVerificationLevels(string val)
            {
                var retVal = new Dictionary<string, int>();

                var parts = val.Split(' ');               // GBR=10 USA=15
                foreach(var part in parts)
                {
                    var kv = part.Split('=');
                    // Each part must hold exactly one equals sign; "GBR" or "GBR=1=2" throws.
                    if(kv.Length != 2)
                    {
                        throw new Exception(string.Format("Unable to parse minimumVerificationLevelPerCountry, invalid pair: {0}", part));
                    }

                    var country = kv[0];
                    // The code must be three characters long; its letters are not checked further.
                    if(country.Length != 3)
                    {
                        throw new Exception(string.Format("Unable to parse minimumVerificationLevelPerCountry, invalid country: {0}", country));
                    }

                    int level;
                    if(!int.TryParse(kv[1], out level))
                    {
                        throw new Exception(string.Format("Unable to parse minimumVerificationLevelPerCountry, invalid level: {0}", kv[1]));
                    }

                    // Keys are upper-cased, so "gbr=10" and "GBR=10" land on the same key; a
                    // country given twice makes Dictionary.Add throw an ArgumentException.
                    retVal.Add(country.ToUpper(), level);
                }

                return retVal;
            }

            /// <summary>
            /// Reads the optional SQL log target, then the file path and the interval. There is no
            /// try block here, so a parse failure escapes from LoadConfiguration without a prefix.
            /// </summary>
            private void LoadProgressLoggingSettings(XmlNode progressLoggingSettingsNode)
            {
                var progressLoggingSqlLogNode = ConfigurationFileReader.SelectOptionalNode(progressLoggingSettingsNode, "sqlLog");
                // When sqlLog is present, both tableName and identifier are read, and identifier
                // must parse as an int or Int32.Parse throws; when it is absent, SqlLog is left as
                // constructed.
                if (progressLoggingSqlLogNode != null)
                {
                    m_progressLoggingSettings.SqlLog.TableName = ConfigurationFileReader.GetStringAttributeValue(progressLoggingSqlLogNode, "tableName");
                    m_progressLoggingSettings.SqlLog.Identifier = Int32.Parse(ConfigurationFileReader.GetStringAttributeValue(progressLoggingSqlLogNode, "identifier"));
                }

                m_progressLoggingSettings.FilePath = ConfigurationFileReader.GetStringAttributeValue(progressLoggingSettingsNode, "filePath", "value");
                // An empty filePath falls back to Progress.txt in the folder from GetTempFolder.
                if (string.IsNullOrEmpty(m_progressLoggingSettings.FilePath))
                    m_progressLoggingSettings.FilePath = Path.Combine(GetTempFolder(), "Progress.txt");
                
                // The interval goes through Convert.ToInt32, so text that is not a whole number
                // throws.
                m_progressLoggingSettings.Interval = Convert.ToInt32(ConfigurationFileReader.GetStringAttributeValue(progressLoggingSettingsNode, "interval", "value"));
            }
        }
    }
}
