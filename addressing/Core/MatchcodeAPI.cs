/*
 * Wraps one connection to an address-matching service reached through ClientApi, and turns each
 * input record into corrected address elements, match flags, a score and an error code on an
 * Address object. The constructor finds the data folder in the registry and the licence path in
 * mcconfig.ini, starts and connects the client, sets search parameters from GBSettings, and builds
 * m_requiredFields as the list of result columns to request. ProcessAddress runs the per-record
 * steps in a fixed order: PostcodeAddress searches and may resubmit, then GetCompany,
 * GetPAFElements, GetAddressLines, GetExtraData and optionally GetNamesData copy values out of the
 * shared m_outData, m_elementsWithVanity and element bitmaps. The Address is then scored and
 * GenerateErrorCode builds the code from the flags already written. PostProcessAddress adjusts or
 * counts the delivery point suffix and sends the record to the database, and Finish disconnects
 * the handle.
 */
using addressing.APIConfiguration;
using addressing.DataAccess;
using addressing.Scoring;
using Capscan;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using static addressing.APIConfiguration.FieldDictionary;

namespace addressing.Core
{
    /// <summary>
    /// Adapter over one Matchcode connection; per-record state lives in fields, so calls for
    /// different records must not interleave on one instance.
    /// </summary>
    public class MatchcodeAPI : IAddressingAPI
    {
        /// <summary>
        /// Filled by HandleProcessingException with one line per failed record and exposed through
        /// ExceptionMessages; nothing in this class clears it, so it grows across every record
        /// handled by this instance up to the cap.
        /// </summary>
        private readonly List<string> m_exceptionMessages = new List<string>();
        /// <summary>
        /// Passed to Database.SendData with every record, both on success and on failure; it is
        /// never reassigned in this class, so every record is sent tagged API.UK.
        /// </summary>
        private API m_api = API.UK;
        private const string EXPIRY_FILE_NAME = "VERSION.TXT";
        /// <summary>
        /// One or two letters, one or two digits and an optional letter, then optionally a space
        /// group, a digit and two letters; the longer alternative comes first, so a full code is
        /// taken whole rather than only its first half. Used for the first non-empty field scanned.
        /// </summary>
        private const string lastLinePat = @"(([A-Z]{1,2}[0-9]{1,2}[A-Z]{0,1} {0,2}[0-9]{1}[A-Z]{2})|([A-Z]{1,2}[0-9]{1,2}[A-Z]{0,1}))";
        /// <summary>
        /// Same pattern as lastLinePat but anchored with $, so it only matches text at the very end
        /// of the value; used for the fields scanned after the first non-empty one.
        /// </summary>
        private const string anyLinePat = @"(([A-Z]{1,2}[0-9]{1,2}[A-Z]{0,1} {0,2}[0-9]{1}[A-Z]{2})|([A-Z]{1,2}[0-9]{1,2}[A-Z]{0,1}))$";
        /// <summary>
        /// Shared scratch buffer for Append, ConstructAddressLines and
        /// CheckForDuplicatedStreetname; each of them resets Length to 0 before writing, so a
        /// caller must copy the text out with ToString before calling another of them.
        /// </summary>
        protected System.Text.StringBuilder m_sb = new System.Text.StringBuilder();
        /// <summary>
        /// The enums below use char values so they can be compared with the first character of a
        /// result column, e.g. (char)CodingLvl.household is 'H' and is tested against
        /// m_outData[CodingLvl][0].
        /// </summary>
        private enum CodingLvl { none = ' ', postalCode = 'C', household = 'H', person = 'P' };
        /// <summary>
        /// Read from the first character of the PCCHGLVL column by BadOutcodeChange,
        /// BadPostcodeChange, GetPAFElements, GetPostcodeUpdateFlag and GetReformattingFlags.
        /// </summary>
        private enum PCChgLvl { noPostcode = 'K', noOutput = 'L', noInput = 'M', noChange = 'N', postcode = 'P', sector = 'S', outcode = 'O', area = 'A' };
        private enum PCChgTyp { royalMail = 'R', matchcode = 'M', noChange = 'N' };
        /// <summary>
        /// Compared with the first character of INPCLVL in GetPAFElements and of PCLVL in
        /// GetVerifiedLevel.
        /// </summary>
        private enum PCLvl { noPostcode = '0', area = '1', outcode = '2', sector = '3', postcode = '4', dps = '5' };
        private enum MatchLvl { noMatch = '0', town = '1', street = '2', premise = '3', organisation = '4' };
        /// <summary>
        /// Compared with the first character of RESCODE; ValidatePostcode instead compares the
        /// whole one-column result with the string form of success.
        /// </summary>
        private enum ResCode { error = '0', success = '1', noHits = '2', insufficient = '3', ambiguous = '4', foreign = '5' };
        /// <summary>
        /// Bit positions in the ELEMS_MATCHED and ELEMS_UNMATCHED bitmaps; the loops in GetScore
        /// and GetReformattingFlags run from organisation up to but not including postcode, so bit
        /// 10 is never examined there.
        /// </summary>
        private enum ElementShifts
        {
            organisation = 0,
            subBuilding = 1,
            building = 2,
            buildingNo = 3,
            depStreet = 4,
            street = 5,
            depLocality = 6,
            locality = 7,
            town = 8,
            county = 9,
            postcode = 10
        }
        /// <summary>
        /// Character offsets into the FIELDSTATUS string, one status character per input area; e.g.
        /// FieldStatus[5] holds the city status read by BadOutcodeChange.
        /// </summary>
        private enum FieldPos { organisation = 0, secondary = 1, primary = 2, street = 3, locality = 4, city = 5, region = 6, postalCode = 7 };
        /// <summary>
        /// Decides which of the three correction flags GetReformattingFlags writes; nonLeading and
        /// trailing take the values 1 and 2 by counting on from leading.
        /// </summary>
        private enum CPIPosition { leading = 0, nonLeading, trailing };
        /// <summary>
        /// Only noChange is given a character; the rest count on from it, so minorChange is '1',
        /// majorChange '2', notChecked '3', notFound '4' and notProvided '5'.
        /// </summary>
        private enum FieldStatus { noChange = '0', minorChange, majorChange, notChecked, notFound, notProvided };
        /// <summary>
        /// Offsets from m_firstNamesField into m_outData, in the same order as m_namesFields; the
        /// first five (eName to eMidname) also index the five-slot m_inputNameElements array.
        /// </summary>
        private enum NamesFieldIndex
        {
            eName,
            eTitle,
            eSurname,
            eForename,
            eMidname,
            eGender,
            eDOB,
            eOEER,
            nScore,
            nFlag
        };
        /// <summary>
        /// Positions in m_outData, matching m_requiredFields; the first eleven members also index
        /// the tab-split m_elementsWithVanity array, which holds one element per address part.
        /// </summary>
        private enum FieldIndex
        {
            Organisation,
            SubBuilding,
            BuildingName,
            BuildingNumber,
            DepStreet,
            Street,
            DepLocality,
            Locality,
            PostTown,
            County,
            Postcode,
            FixedPostcode,
            Address,
            ElementsWithVanity,
            ResCode,
            Mscore,
            MatchLvl,
            InPcLvl,
            PcLvl,
            PcChgLvl,
            OutputStatus,
            FieldStatus,
            CodingLvl,
            ErrNo,
            ErrText,
            PcChgTyp,
            VanityFlags,
            FFlag,
            AddKey,
            OrgKey,
            Easting,
            Northing,
            CountryCode,
            ElemsUnmatched,
            ElemsMatched,
            CountryName,
            ISO3166_2,
            ISO3166_3,
            ISO3166_N,
            Latitude,
            Longitude,
            Barcode
        };
        /// <summary>
        /// Slots of m_inputElements; ConstructAddressLines joins them in this order, so the
        /// organisation is always first and the postcode last in the query string.
        /// </summary>
        private enum InputIndex
        {
            Organisation,
            Address1,
            Address2,
            Address3,
            Address4,
            Address5,
            Address6,
            Address7,
            Address8,
            Town,
            County,
            Postcode
        };
        struct OutputField
        {
            public readonly AddressField addressField;
            public readonly string matchcodeFieldName;
            public OutputField(AddressField addressField, string matchcodeFieldName)
            {
                this.addressField = addressField;
                this.matchcodeFieldName = matchcodeFieldName;
            }
        }
        struct ExtraOutputField
        {
            public readonly AddressField addressField;
            public readonly string attribute;
            public readonly string value;
            public ExtraOutputField(AddressField addressField, string attribute, string value)
            {
                this.addressField = addressField;
                this.attribute = attribute;
                this.value = value;
            }
        }
        /// <summary>
        /// Order here must match FieldIndex exactly, because m_outData is read by those positions;
        /// names fields and any extra requested columns are appended after index 41.
        /// </summary>
        private string[] m_requiredFields = new string[] {
            "ORGANISATION(CA=2)",//0
            "SUBBUILDING(CA=2)",
            "BUILDINGNAME(CA=2)",
            "BUILDINGNUMBER(CA=2)",
            "DEPSTREET(CA=2)",
            "STREET(CA=2)",
            "DEPLOCALITY(CA=2)",
            "LOCALITY(CA=2)",
            "POSTTOWN(CA=1)",
            "COUNTY(CA=2,FC)",
            "POSTCODE(PF=3,PP=23)",//10
            "POSTCODE(PF=2)",
            "ADDR(LC=8,LD=T,DE=MS,EL=Y,ORG=EL:0,TWN=EL:0,CNT=EL:0,PCD=EL:0)",
            "addr(co=n,ca=1,lc=11,ld=t,fo=y,org=fo:1,sub=fo:2,bld=fo:3,bno=fo:4,dst=fo:5,str=fo:6,dlo=fo:7,loc=fo:8,twn=fo:9,cnt=fo:10;fc,pcd=fo:11)",
            "RESCODE",
            "MSCORE",
            "MATCHLVL",
            "INPCLVL",
            "PCLVL",
            "PCCHGLVL",
            "OUTPUTSTATUS",//20
            "FIELDSTATUS",
            "CODINGLVL",
            "ERRNO",
            "ERRTEXT",
            "PCCHGTYP",
            "VANITYFLAGS",
            "FFLAG",
            "ADDKEY",
            "ORGKEY",
            "EASTING",//30
            "NORTHING",
            "CNTCODE",
            "ELEMS_UNMATCHED",
            "ELEMS_MATCHED",
            "COUNTRY",
            "COUNTRYCODE(ISO2)",
            "COUNTRYCODE(ISO3)",
            "COUNTRYCODE(ISON)",
            "Latitude(WGS84,DEG)",
            "Longitude(WGS84,DEG)",//40
              "BARCODE"
        };
        /// <summary>
        /// Stays -1 unless name matching is on; GetNamesData reads from it only when m_nameMatching
        /// is true, when it has been set to the index of the first names column.
        /// </summary>
        private int m_firstNamesField = -1;
        /// <summary>
        /// Index of the first extra requested column in m_outData; GetExtraData copies every column
        /// from here to the end into overlay data.
        /// </summary>
        private int m_firstOverlayData = -1;
        /// <summary>
        /// Appended to the request only when m_nameMatching is on; the order must stay the same as
        /// NamesFieldIndex because results are read by those offsets.
        /// </summary>
        private string[] m_namesFields = new string[] {
            "ENAME(CA=2)",
            "ETITLE(CA=2)",
            "ESURNAME(CA=2)",
            "EFORENAME(CA=2)",
            "EMIDNAME(CA=2)",
            "EGENDER",
            "EDOB",
            "OEER",
            "NSCORE",
            "NFLAG"
        };

        /// <summary>
        /// Built once for all instances; IgnoreCase lets lower-case postcodes in the input be found
        /// as well.
        /// </summary>
        private static Regex lastLineRegex = new Regex(lastLinePat, RegexOptions.IgnoreCase);
        private static Regex anyLineRegex = new Regex(anyLinePat, RegexOptions.IgnoreCase);
        /// <summary>
        /// Input names in the order RemovePostcodeFromInputAddress scans them, from county back to
        /// the first street line, so the last populated line of the address is tested first.
        /// </summary>
        private static string[] addressFields = new string[] { "county", "region", "state", "town", "city", "address8", "address7", "address6", "address5", "address4", "address3", "address2", "street2", "address1", "street" };

        /// <summary>
        /// Win32 INI reader: copies the value of key in section of filePath into retVal, at most
        /// size characters, and writes def when the key or file is missing.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key, string def,
                            StringBuilder retVal, int size, string filePath);

        public Scorer AddressScorer => m_addressScorer;

        /// <summary>
        /// Incremented only at the end of PostProcessAddress, so a record whose post-processing
        /// throws is not counted.
        /// </summary>
        public int ProcessedCount => m_processedCount;

        public List<string> ExceptionMessages => m_exceptionMessages;

        private int m_processedCount = 0;
        /// <summary>
        /// Title, forename, middle name, surname and full name from the current record;
        /// GetInputName clears and refills it, and GetNamesData reads it to choose the title and
        /// the R flags.
        /// </summary>
        private string[] m_inputNameElements = new string[5];
        /// <summary>
        /// The current record's input lines, one per InputIndex; rebuilt by GetInputAddress and
        /// then changed in place by the swap and duplicated-street retries, so later steps see
        /// whichever version the kept search used.
        /// </summary>
        private string[] m_inputElements = new string[12];
        /// <summary>
        /// The suffix value treated as a default: PostProcessAddress does not count it in the
        /// statistics and GetPAFElements drops it unless OutputDefaultDPS is set.
        /// </summary>
        private const string m_defaultDPS = "9Z";
        /// <summary>
        /// Zero after a failed connect and after Finish; every search call passes it to ClientApi.
        /// </summary>
        private int ConnectHandle;
        private readonly Scorer m_addressScorer;
        private readonly APIConfiguration.Configuration m_config;
        private readonly Statistics m_stats;
        /// <summary>
        /// Result of the most recent SubmitSearch, one entry per entry of m_requiredFields; read by
        /// FieldIndex position, with names and overlay columns after the fixed ones.
        /// </summary>
        private string[] m_outData;
        /// <summary>
        /// Tab-split ElementsWithVanity column for the current record; GetCompany may rewrite its
        /// organisation and building name entries before GetPAFElements reads them.
        /// </summary>
        private string[] m_elementsWithVanity;
        /// <summary>
        /// Parsed from MSCORE after each search; 0 when parsing fails, which makes SubmitSearch
        /// report failure.
        /// </summary>
        private int m_matchcodeScore;
        /// <summary>
        /// Bit n corresponds to ElementShifts value n, e.g. 1 is organisation, 4 is building, 128
        /// is locality.
        /// </summary>
        private int m_elemsUnmatchedBitmap;
        /// <summary>
        /// Same bit layout as m_elemsUnmatchedBitmap, filled from ELEMS_MATCHED by SubmitSearch.
        /// </summary>
        private int m_elemsMatchedBitmap;
        /// <summary>
        /// Set only when PoolInfo reports NAMES as "1"; without it m_nameMatching and
        /// m_addressImprovement stay false whatever the configuration says.
        /// </summary>
        private bool m_namesAvailable;
        private bool m_nameMatching;
        private bool m_addressImprovement;
        /// <summary>
        /// True for the DPSOnly process type; forces the passing level to None and restricts when a
        /// delivery point suffix is taken from the result.
        /// </summary>
        private bool m_DPSOnly;
        /// <summary>
        /// Setup must run in this order: registry lookup, INI read, Startup, Connect, PoolInfo,
        /// SetParam calls and then the request list; each stage that fails throws, so a constructed
        /// instance always has a live connection handle.
        /// </summary>
        public MatchcodeAPI(APIConfiguration.Configuration config, Statistics stats)
        {
            string matchcodeRegKey;

            m_config = config;
            m_stats = stats;

            // The scorer comes from configuration and is used both for Address.Score and for
            // Address.Fail.
            m_addressScorer = m_config.GBSettings.ScoreValidator;

            // In a 64-bit process the key is read from the 32-bit registry view path.
            if (System.IntPtr.Size == 8)
            {
                matchcodeRegKey = @"SOFTWARE\Wow6432Node\addressIT UK";
            }
            else
            {
                matchcodeRegKey = @"SOFTWARE\addressIT UK";
            }

            // Opened under HKEY_LOCAL_MACHINE; a missing key gives null and stops construction
            // with an exception.
            RegistryKey addressITKey = Registry.LocalMachine.OpenSubKey(matchcodeRegKey);

            if (addressITKey == null)
            {
                throw new System.Exception("UK Addressing data path not found in registry");
            }

            // Reads the key's unnamed default value, which must exist; it is the folder holding
            // mcconfig.ini and, per the later error message, the log folder.
            string addressITPath = addressITKey.GetValue("").ToString();

            string mcconfigPath = Path.Combine(addressITPath, "mcconfig.ini");
            // Values longer than the buffer are cut short by GetPrivateProfileString, so a licence
            // path over 1023 characters would not be read whole.
            int BUFFER_SIZE = 1024;
            StringBuilder sbLicPath = new StringBuilder(BUFFER_SIZE);
            // The empty default means a missing LicPath entry leaves licPath empty and the working
            // directory unchanged.
            GetPrivateProfileString("Link", "LicPath", "", sbLicPath, BUFFER_SIZE, mcconfigPath);
            string licPath = sbLicPath.ToString();
            // The working directory is changed for the whole process when a licence path is set.
            if (licPath != "") //if licpath is found then set current directory to LicPath
            {
                Directory.SetCurrentDirectory(licPath);
            }

            // Startup must succeed before Connect; a return of 0 is reported as a configuration
            // file error.
            int returnCode = ClientApi.Startup(mcconfigPath, 1);

            if (returnCode == 0)
            {
                throw new System.Exception("UK Addressing configuration file error");
            }

            // Connects to the configured reference database; the handle is kept for all later
            // searches and released in Finish.
            ConnectHandle = ClientApi.Connect(m_config.GBSettings.ReferenceDatabase, "matchIT");

            if (ConnectHandle == 0)
            {
                throw new System.Exception($@"UK Addressing data failed to startup. Refer to {Path.Combine(addressITPath, @"log\matchcode.log")}");
            }

            // An empty reply is taken as failure, and the last error number and text from
            // ClientApi go into the exception.
            string[] poolStatus = ClientApi.PoolInfo(ConnectHandle, m_config.GBSettings.ReferenceDatabase, 0);

            if (poolStatus.Length == 0)
            {
                returnCode = ClientApi.GetErrorNumber();
                string errText = ClientApi.GetErrorString(returnCode);

                throw new System.Exception($"UK Addressing failed to initialize. {errText}");
            }

            // PoolInfo returns name/value pairs; names processing is enabled only when NAMES is
            // "1".
            for (int i = 0; i + 1 < poolStatus.Length; i += 2)
            {
                // The loop bound i + 1 < Length stops a trailing name without a value from being
                // read past the end of the array.
                if (poolStatus[i] == "NAMES" && poolStatus[i + 1] == "1")
                    m_namesAvailable = true;
            }

            // When KeepNonPAFData is on, the three ADD parameters follow their own settings and
            // FLAGPNRLOC is set to 1; when off, all four are 0. The same setting later makes
            // GetCompany and GetPAFElements read from m_elementsWithVanity instead of m_outData.
            if (m_config.GBSettings.KeepNonPAFData)
            {
                if (m_config.GBSettings.KeepNonPAFAbove)
                {
                    ClientApi.SetParam(ConnectHandle, "ADDABOVE", "1");
                }
                else
                {
                    ClientApi.SetParam(ConnectHandle, "ADDABOVE", "0");
                }

                if (m_config.GBSettings.KeepNonPAFWithin)
                {
                    ClientApi.SetParam(ConnectHandle, "ADDWITHIN", "1");
                }
                else
                {
                    ClientApi.SetParam(ConnectHandle, "ADDWITHIN", "0");
                }

                if (m_config.GBSettings.KeepNonPAFPNR)
                {
                    ClientApi.SetParam(ConnectHandle, "ADDPNRLOC", "1");
                }
                else
                {
                    ClientApi.SetParam(ConnectHandle, "ADDPNRLOC", "0");
                }

                ClientApi.SetParam(ConnectHandle, "FLAGPNRLOC", "1");
            }
            else
            {
                ClientApi.SetParam(ConnectHandle, "ADDABOVE", "0");
                ClientApi.SetParam(ConnectHandle, "ADDWITHIN", "0");
                ClientApi.SetParam(ConnectHandle, "ADDPNRLOC", "0");
                ClientApi.SetParam(ConnectHandle, "FLAGPNRLOC", "0");
            }

            // Each boolean setting is passed on as the string "1" or "0", so the parameter is
            // always set explicitly rather than left at the client default.
            if (m_config.GBSettings.AdvancedFuzzy)
            {
                ClientApi.SetParam(ConnectHandle, "ADVANCEDFUZZY", "1");
            }
            else
            {
                ClientApi.SetParam(ConnectHandle, "ADVANCEDFUZZY", "0");
            }

            if (m_config.GBSettings.AKMatchTop)
            {
                ClientApi.SetParam(ConnectHandle, "AKMATCHTOP", "1");
            }
            else
            {
                ClientApi.SetParam(ConnectHandle, "AKMATCHTOP", "0");
            }

            // Must run before the copy into updatedFields below, otherwise the replaced POSTTOWN
            // and element requests would not reach the final request list.
            if (!m_config.GBSettings.CapitalisePostTown)
            {
                m_requiredFields[(int)FieldIndex.PostTown] = "POSTTOWN(CA=2)";
                m_requiredFields[(int)FieldIndex.ElementsWithVanity] = "addr(co=n,ca=1,lc=11,ld=t,fo=y,org=fo:1,sub=fo:2,bld=fo:3,bno=fo:4,dst=fo:5,str=fo:6,dlo=fo:7,loc=fo:8,twn=fo:9;ca:2,cnt=fo:10;fc,pcd=fo:11)";
            }

            if (m_namesAvailable)
            {
                // Name matching needs both names data in the pool and the NameCorrection process
                // type; either one alone leaves it off.
                m_nameMatching = (m_config.GBSettings.ProcessType == APIConfiguration.APIConfiguration.ProcessTypes.NameCorrection);
                m_addressImprovement = m_config.GBSettings.AddressImprovement;
            }

            m_DPSOnly = m_config.GBSettings.ProcessType == APIConfiguration.APIConfiguration.ProcessTypes.DPSOnly;

            // A list copy lets names and extra columns be appended; m_requiredFields is swapped
            // for the longer array once the list is complete.
            List<string> updatedFields = new List<string>(m_requiredFields);
            // Overlay data starts after the fixed fields and, when name matching is on, after the
            // names fields.
            m_firstOverlayData = m_requiredFields.Length;

            if (m_nameMatching)
            {
                // With the 42 fixed requests (indices 0 to 41), names take indices 42 to 51 and
                // m_firstOverlayData becomes 52; without name matching overlay data starts at 42.
                m_firstNamesField = m_requiredFields.Length;
                m_firstOverlayData += m_namesFields.Length;

                foreach (string str in m_namesFields)
                {
                    updatedFields.Add(str);
                }
            }

            int maxAddress = 0;
            // A server has no database settings, and so no output columns.
            List<OutputColumn> outputColumns = m_config.DatabaseSettings == null ? new List<OutputColumn>() : m_config.DatabaseSettings.OutputSettings.OutputColumns;
            foreach (OutputColumn col in outputColumns)
            {
                if ((col.ColumnName == FieldDictionary.AddressingEngineColumnName) ||
                    (col.ColumnName == FieldDictionary.ErrorCodeColumnName) ||
                    (col.ColumnName == FieldDictionary.AddressScoreColumnName) ||
                    (col.ColumnName == FieldDictionary.PafFlagColumnName) ||
                    (col.ColumnName == FieldDictionary.PafDescColumnName) ||
                    (col.ColumnName == FieldDictionary.PafDescExtraColumnName) ||
                    (col.ColumnName == FieldDictionary.UpdateLevelColumnName) ||
                    (col.ColumnName == FieldDictionary.ErrorMsgColumnName))
                    continue; // Skip special fields

                // Address1 to Address12 mappings only raise maxAddress; an Unknown mapping is
                // requested from the search as its own column; any other known field is already
                // covered by the fixed requests and adds nothing.
                foreach (string mappedField in col.CorrectedMappings)
                {
                    int addressLine = 0;

                    switch (FieldDictionary.MapAddressField(mappedField))
                    {

                        case AddressField.Address1: addressLine = 1; break;
                        case AddressField.Address2: addressLine = 2; break;
                        case AddressField.Address3: addressLine = 3; break;
                        case AddressField.Address4: addressLine = 4; break;
                        case AddressField.Address5: addressLine = 5; break;
                        case AddressField.Address6: addressLine = 6; break;
                        case AddressField.Address7: addressLine = 7; break;
                        case AddressField.Address8: addressLine = 8; break;
                        case AddressField.Address9: addressLine = 9; break;
                        case AddressField.Address10: addressLine = 10; break;
                        case AddressField.Address11: addressLine = 11; break;
                        case AddressField.Address12: addressLine = 12; break;
                        case AddressField.Unknown: // Unknown field type therefore request it from the matchcode API
                            // Added after the names columns, so the order of Unknown mappings here
                            // is the order GetExtraData copies them into overlay data.
                            updatedFields.Add(mappedField);
                            continue;
                    }

                    if (addressLine > maxAddress)
                        maxAddress = addressLine;
                }
            }

            m_requiredFields = updatedFields.ToArray();

            // For example, output columns mapped to Address3 and Address5 give maxAddress 5, so
            // the request is rebuilt with 5 in place of the fixed line count.
            if (maxAddress > 0)
            {
                // The Address slot is replaced so the line count matches the highest Address output
                // column mapped.
                m_requiredFields[(int)FieldIndex.Address] = String.Format("ADDR(LC={0},LD=T,EL=Y,ORG=EL:0,TWN=EL:0,CNT=EL:0,PCD=EL:0)", maxAddress);
            }
        }

        /// <summary>
        /// Returns true when every step completed and false after HandleProcessingException has
        /// marked the record failed and sent it; a fatal record is routed through that same failure
        /// path so it is still written out.
        /// </summary>
        public bool ProcessAddress(Address address, string country, Database dbObject, bool isFatalRecord, bool geocodeOnly)
        {
            try
            {
                if (isFatalRecord)
                {
                    throw new System.Exception("A fatal exception was encountered whilst processing the record.");
                }

                // Must come first: it performs the search and fills m_inputElements, m_outData,
                // m_elementsWithVanity and the bitmaps that every later step reads.
                PostcodeAddress(address);
                // Runs before GetPAFElements and GetAddressLines because it rewrites the
                // organisation and building name entries and sets the Organization output that
                // GetAddressLines places on the first line.
                GetCompany(address);
                GetPAFElements(address);
                GetAddressLines(address);
                // Writes the match level, score, update and reformatting flags before Score runs,
                // and GenerateErrorCode later reads these same flags.
                GetExtraData(address);

                if (m_nameMatching)
                {
                    GetNamesData(address);
                }

                address.Score(m_addressScorer);

                // Forcing None here also keeps RemovePostcodeFromInputAddress from running for
                // DPSOnly records, since it needs the Postcode passing level.
                if (m_DPSOnly)
                {
                    address.ScoreInfo.PassingLevel = addressing.Scoring.Scorer.PassingLevels.None;
                }

                if (m_config.GBSettings.RemovePostcodeFromInputAddress && address.ScoreInfo.PassingLevel == Scorer.PassingLevels.Postcode)
                {
                    RemovePostcodeFromInputAddress(address);
                }

                // Last, because the error code includes the first letter of the passing level set
                // by Score and possibly overridden above.
                GenerateErrorCode(address);
                address.OutputTigerData = m_config.DatatechSettings.TigerData.Enabled;

                return true;
            }
            catch (Exception ex)
            {
                HandleProcessingException(ex, address, dbObject);

                return false;
            }
        }

        /// <summary>
        /// Counts or adjusts the delivery point suffix, sends the record and counts it. &amp;&amp;
        /// binds tighter than ||, so the first test is (correction type and passing Individual or
        /// Address) or DPSOnly. For example, PostcodeCorrection passing at Postcode meets neither
        /// test, so its suffix is kept and not counted.
        /// </summary>
        public void PostProcessAddress(Address address, Database dbObject)
        {
            try
            {
                if ((((m_config.GBSettings.ProcessType == APIConfiguration.APIConfiguration.ProcessTypes.AddressCorrection) ||
                    (m_config.GBSettings.ProcessType == APIConfiguration.APIConfiguration.ProcessTypes.LegacyDefault)) &&
                    (address.ScoreInfo.PassingLevel == addressing.Scoring.Scorer.PassingLevels.Individual ||
                     address.ScoreInfo.PassingLevel == addressing.Scoring.Scorer.PassingLevels.Address)) ||
                    (m_config.GBSettings.ProcessType == APIConfiguration.APIConfiguration.ProcessTypes.DPSOnly)
                   )
                {
                    if (!String.IsNullOrEmpty(address.OutputElements[FieldDictionary.AddressField.DeliveryPointSuffix]) &&
                        address.OutputElements[FieldDictionary.AddressField.DeliveryPointSuffix] != m_defaultDPS)
                    {
                        // Atomic increment, so counts are not lost when the same Statistics object
                        // is updated from several threads.
                        System.Threading.Interlocked.Increment(ref m_stats.dps);
                    }
                }
                else if (((m_config.GBSettings.ProcessType == APIConfiguration.APIConfiguration.ProcessTypes.AddressCorrection) ||
                         (m_config.GBSettings.ProcessType == APIConfiguration.APIConfiguration.ProcessTypes.LegacyDefault)) &&
                         (address.ScoreInfo.PassingLevel != addressing.Scoring.Scorer.PassingLevels.Individual &&
                          address.ScoreInfo.PassingLevel != addressing.Scoring.Scorer.PassingLevels.Address) ||
                        (m_config.GBSettings.ProcessType == APIConfiguration.APIConfiguration.ProcessTypes.PostcodeCorrection &&
                         address.ScoreInfo.PassingLevel != addressing.Scoring.Scorer.PassingLevels.Individual &&
                         address.ScoreInfo.PassingLevel != addressing.Scoring.Scorer.PassingLevels.Address &&
                         address.ScoreInfo.PassingLevel != addressing.Scoring.Scorer.PassingLevels.Postcode)
                       )
                {
                    if (!String.IsNullOrEmpty(address.OutputElements[FieldDictionary.AddressField.DeliveryPointSuffix]) &&
                        address.OutputElements[FieldDictionary.AddressField.DeliveryPointSuffix] != m_defaultDPS)
                    {
                        // A non-default suffix on a record that did not pass is replaced by the
                        // default suffix or blanked, so it never reaches the output unchanged.
                        if (m_config.GBSettings.OutputDefaultDPS)
                        {
                            address.OutputElements[FieldDictionary.AddressField.DeliveryPointSuffix] = m_defaultDPS;
                        }
                        else
                        {
                            address.OutputElements[FieldDictionary.AddressField.DeliveryPointSuffix] = "";
                        }
                    }
                }

                // With no database the record is still counted in m_processedCount.
                if (dbObject != null)
                {
                    dbObject.SendData(address, m_api);
                }

                ++m_processedCount;
            }
            catch (Exception ex)
            {
                HandleProcessingException(ex, address, dbObject);
            }
        }

        /// <summary>
        /// Single-record processing is not offered by this adapter; both single-record methods
        /// always throw.
        /// </summary>
        public void ProcessSingleAddress(Address address)
        {
            throw new NotSupportedException();
        }

        public void PostProcessSingleAddress(Address address)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The handle is zeroed after disconnecting; any later search on this instance would pass 0
        /// to ClientApi.
        /// </summary>
        public void Finish(Database dbObject)
        {
            ClientApi.Disconnect(ConnectHandle);
            ConnectHandle = 0;
        }

        /// <summary>
        /// Empty or null input adds nothing, not even a delimiter, so gaps in the input lines never
        /// produce ",,". The delimiter goes only between items.
        /// </summary>
        private int Append(string s, char delim)
        {
            if (String.IsNullOrEmpty(s))
                return 0;

            if (m_sb.Length != 0)
                m_sb.Append(delim);

            m_sb.Append(s);

            // The count includes commas inside the element, so "1 High St, Flat 2" counts as two
            // segments.
            return s.Split(new char[] { ',' }).Length;
        }

        /// <summary>
        /// Joins the non-empty input slots in InputIndex order; e.g. organisation "ACME", Address1
        /// "1 HIGH ST", Town "TOWN" and Postcode "AB1 2CD" give "ACME,1 HIGH ST,TOWN,AB1 2CD".
        /// Returns "" when every slot is empty, which PostcodeAddress rejects.
        /// </summary>
        public string ConstructAddressLines()
        {
            char Delim = ',';
            int NonOrgSegments = 0;

            m_sb.Length = 0;

            foreach (string element in m_inputElements)
            {
                if (!String.IsNullOrEmpty(element))
                {
                    // After more than six comma-separated segments, later elements join with
                    // spaces; e.g. with seven segments already written the next element is
                    // appended as " element".
                    if (NonOrgSegments > 6)
                        Delim = ' ';

                    NonOrgSegments += Append(element, Delim);
                }
            }

            return m_sb.ToString();
        }

        /// <summary>
        /// Clears all twelve slots, fills each from the listed input names, and returns the joined
        /// query; the slots stay in m_inputElements for the retries, GetCompany, GetAddressLines
        /// and the postcode check.
        /// </summary>
        public string GetInputAddress(Address address)
        {
            for (int i = 0; i <= (int)InputIndex.Postcode; i++)
            {
                m_inputElements[i] = "";
            }

            m_inputElements[(int)InputIndex.Organisation] = address.GetInputElement("organisation", "organization", "company");
            m_inputElements[(int)InputIndex.Address1] = address.GetInputElement("address1", "street");
            m_inputElements[(int)InputIndex.Address2] = address.GetInputElement("address2", "street2");
            m_inputElements[(int)InputIndex.Address3] = address.GetInputElement("address3");
            m_inputElements[(int)InputIndex.Address4] = address.GetInputElement("address4");
            m_inputElements[(int)InputIndex.Address5] = address.GetInputElement("address5");
            m_inputElements[(int)InputIndex.Address6] = address.GetInputElement("address6");
            m_inputElements[(int)InputIndex.Address7] = address.GetInputElement("address7");
            m_inputElements[(int)InputIndex.Address8] = address.GetInputElement("address8");
            m_inputElements[(int)InputIndex.Town] = address.GetInputElement("town", "city");
            m_inputElements[(int)InputIndex.County] = address.GetInputElement("county", "region", "state");
            m_inputElements[(int)InputIndex.Postcode] = address.GetInputElement("postcode", "zip");

            return ConstructAddressLines();
        }

        private void GetInputName(Address address, List<string> QueryArgNames, List<string> QueryArgValues)
        {
            // Only the first five slots exist; the loop clears them so a name part from the
            // previous record cannot carry over.
            for (int i = 0; i <= (int)NamesFieldIndex.eMidname; i++)
            {
                m_inputNameElements[i] = "";
            }

            m_inputNameElements[(int)NamesFieldIndex.eName] = address.GetInputElement("fullname");
            m_inputNameElements[(int)NamesFieldIndex.eTitle] = address.GetInputElement("prefix");
            m_inputNameElements[(int)NamesFieldIndex.eForename] = address.GetInputElement("forenames", "firstnames", "initials");
            m_inputNameElements[(int)NamesFieldIndex.eMidname] = address.GetInputElement("middlenames");
            m_inputNameElements[(int)NamesFieldIndex.eSurname] = address.GetInputElement("surname", "lastname");

            // Each non-empty part adds a name and a value at the same time, so WhereList and
            // SearchQuery stay parallel and ADDR stays at index 0 in both.
            if (m_inputNameElements[(int)NamesFieldIndex.eName] != "")
            {
                QueryArgNames.Add("ENAME");
                QueryArgValues.Add(m_inputNameElements[(int)NamesFieldIndex.eName]);
            }

            if (m_inputNameElements[(int)NamesFieldIndex.eTitle] != "")
            {
                QueryArgNames.Add("ETITLE");
                QueryArgValues.Add(m_inputNameElements[(int)NamesFieldIndex.eTitle]);
            }

            if (m_inputNameElements[(int)NamesFieldIndex.eForename] != "")
            {
                QueryArgNames.Add("EFORENAME");
                QueryArgValues.Add(m_inputNameElements[(int)NamesFieldIndex.eForename]);
            }

            if (m_inputNameElements[(int)NamesFieldIndex.eMidname] != "")
            {
                QueryArgNames.Add("EMIDNAME");
                QueryArgValues.Add(m_inputNameElements[(int)NamesFieldIndex.eMidname]);
            }

            if (m_inputNameElements[(int)NamesFieldIndex.eSurname] != "")
            {
                QueryArgNames.Add("ESURNAME");
                QueryArgValues.Add(m_inputNameElements[(int)NamesFieldIndex.eSurname]);
            }
        }

        public bool FindNextPopulatedLine(int from, out int lineNo)
        {
            // Scans Address1 to Address8 only, from the given slot; e.g. from Address1 with
            // Address1 empty and Address2 populated it returns true with lineNo 2. A start beyond
            // Address8 skips the loop and returns false.
            lineNo = from;

            while (lineNo <= (int)InputIndex.Address8)
            {
                if (!String.IsNullOrEmpty(m_inputElements[lineNo]))
                    break;

                lineNo++;
            }

            // A line found at Address8 is reported as not found, so the last address line is never
            // used as a swap partner.
            if (lineNo >= (int)InputIndex.Address8)
                return false;

            return true;
        }

        /// <summary>
        /// Exchanges the first two populated lines among Address1 to Address7 and rebuilds the
        /// query; e.g. Address1 "FLAT 2", Address2 empty, Address3 "10 HIGH ST" swaps slots 1 and
        /// 3. Organisation, town, county and postcode never move. Returns "" and changes nothing
        /// when there are fewer than two such lines.
        /// </summary>
        public string SwapAddressLines()
        {
            int firstLine, nextLine;

            if (!FindNextPopulatedLine((int)InputIndex.Address1, out firstLine))
                return "";

            if (!FindNextPopulatedLine(firstLine + 1, out nextLine))
                return "";

            string tmp = m_inputElements[firstLine];
            m_inputElements[firstLine] = m_inputElements[nextLine];
            m_inputElements[nextLine] = tmp;

            return ConstructAddressLines();
        }

        /// <summary>
        /// Marks the record failed, sends it when a database is given, and records a message; the
        /// inner catch keeps a second failure in Fail or SendData from escaping, recording it with
        /// a Fatal prefix instead.
        /// </summary>
        private void HandleProcessingException(Exception ex, Address address, Database dbObject)
        {
            try
            {
                address.Fail(m_addressScorer, ex.Message);
                if (dbObject != null)
                    dbObject.SendData(address, m_api);
                // The message list is capped at about MAX_ERRORS_PER_OBJECT entries to bound memory
                // on large runs.
                if (m_exceptionMessages.Count <= Processor.MAX_ERRORS_PER_OBJECT)
                    m_exceptionMessages.Add(string.Format("Error processing record '{0}' - {1}", address.UniqueRef, ex.Message));
            }
            catch (Exception ex2)
            {
                if (m_exceptionMessages.Count <= Processor.MAX_ERRORS_PER_OBJECT)
                    m_exceptionMessages.Add(string.Format("Fatal Error processing record '{0}' - {1}", address.UniqueRef, ex2.Message));
            }
        }

        private bool SubmitSearch(string[] WhereList, string[] SearchQuery)
        {
            int returnCode = 0;

            // m_outData is replaced before any check, which is why the retry helpers save the
            // previous array and parsed values before calling this.
            m_outData = ClientApi.Search(ConnectHandle, returnCode, m_requiredFields, WhereList, SearchQuery, 10);

            // One result is expected per requested column; any other length is treated as an
            // error, and the last error number and text from ClientApi go into the exception.
            if (m_outData.Length != m_requiredFields.Length)
            {
                returnCode = ClientApi.GetErrorNumber();
                string errText = ClientApi.GetErrorString(returnCode);

                throw new Exception($"UK Addressing invalid response from search: {errText}");
            }

            // Parse the output fields that we need for DowngradeAddressCheck
            try
            {
                // Any non-numeric value in these three resets all of them to 0, so a partial parse
                // never leaves mixed results.
                m_matchcodeScore = Int32.Parse(m_outData[(int)FieldIndex.Mscore]);
                m_elemsUnmatchedBitmap = Int32.Parse(m_outData[(int)FieldIndex.ElemsUnmatched]);
                m_elemsMatchedBitmap = Int32.Parse(m_outData[(int)FieldIndex.ElemsMatched]);
            }
            catch (Exception)
            {
                m_matchcodeScore = 0;
                m_elemsUnmatchedBitmap = 0;
                m_elemsMatchedBitmap = 0;
            }

            // An all-zero address key or a zero score counts as no usable match, which lets the
            // caller try a resubmission.
            if (m_outData[(int)FieldIndex.AddKey] == "00000000" || m_matchcodeScore == 0)
                return false;

            return true;
        }

        private bool TrySwapAddressLines(string[] WhereList, string[] SearchQuery)
        {
            bool success = false;
            // Kept so the query's address element can be put back if the swapped search does not
            // succeed.
            string original = SearchQuery[0];

            SearchQuery[0] = SwapAddressLines();

            // An empty result means SwapAddressLines found fewer than two lines and changed
            // nothing, so only the query is restored.
            if (String.IsNullOrEmpty(SearchQuery[0]))
            {
                SearchQuery[0] = original;
                return false;
            }

            // The previous result, with its score and element bitmaps, and the input lines are
            // restored when the retry fails, so later mapping and strategies see the original
            // search.
            string[] originalData = m_outData;
            int originalScore = m_matchcodeScore, originalUnmatched = m_elemsUnmatchedBitmap, originalMatched = m_elemsMatchedBitmap;
            success = SubmitSearch(WhereList, SearchQuery);

            if (!success)
            {
                m_outData = originalData;
                m_matchcodeScore = originalScore;
                m_elemsUnmatchedBitmap = originalUnmatched;
                m_elemsMatchedBitmap = originalMatched;
                SearchQuery[0] = original;
                // Swapping the same two lines again puts them back.
                SwapAddressLines();
            }

            return success;
        }

        //
        // Try to correct the situation where we have something like
        // "123 Test Rd, Test Road, London, PC1 2AA"
        //
        private bool CheckForDuplicatedStreetname(string[] WhereList, string[] SearchQuery)
        {
            bool success = false;
            string original = SearchQuery[0];
            int firstLine;

            if (!FindNextPopulatedLine((int)InputIndex.Address1, out firstLine))
                return false;

            // Split on single spaces; the rebuild below joins the words again with single spaces,
            // so the line keeps its words but not runs of extra spaces.
            string[] inputWords = m_inputElements[firstLine].Split(new char[] { ' ' });
            int index = inputWords.Length - 1;
            int ending2;
            int ending1;

            // The last word must be a road ending; a matching ending earlier in the line marks
            // where a comma is inserted, e.g. "123 Test Rd Test Road" becomes "123 Test Rd, Test
            // Road".
            if (!RoadEndings.Lookup(inputWords[index], out ending2))
                return false;

            // Walks back from the word before the last; e.g. for "123 Test Rd Test Road" it checks
            // "Test" then "Rd", and stops at index 2 if Lookup gives "Rd" the same ending value as
            // "Road".
            index--;
            while (index >= 0)
            {
                if (RoadEndings.Lookup(inputWords[index], out ending1) && ending1 == ending2)
                    break;

                index--;
            }

            // No earlier word with the same ending value, so the line is left as it was and no
            // search is made.
            if (index < 0)
                return false;

            // The input line is restored on failure because ConstructAddressLines and later steps
            // read m_inputElements.
            string saveInput = m_inputElements[firstLine];
            int i = 0;

            // Reuses the shared buffer; the result is copied into m_inputElements before
            // ConstructAddressLines resets the buffer again.
            m_sb.Length = 0;

            foreach (string inputWord in inputWords)
            {
                if (m_sb.Length != 0)
                    m_sb.Append(' ');

                m_sb.Append(inputWord);

                // The comma goes directly after the matched word and the next word brings its own
                // space, giving "Rd, Test".
                if (i == index)
                    m_sb.Append(',');

                i++;
            }

            m_inputElements[firstLine] = m_sb.ToString();
            SearchQuery[0] = ConstructAddressLines();

            if (String.IsNullOrEmpty(SearchQuery[0]))
            {
                SearchQuery[0] = original;
                m_inputElements[firstLine] = saveInput;
                return false;
            }

            string[] originalData = m_outData;
            int originalScore = m_matchcodeScore, originalUnmatched = m_elemsUnmatchedBitmap, originalMatched = m_elemsMatchedBitmap;

            success = SubmitSearch(WhereList, SearchQuery);

            if (!success)
            {
                m_outData = originalData;
                m_matchcodeScore = originalScore;
                m_elemsUnmatchedBitmap = originalUnmatched;
                m_elemsMatchedBitmap = originalMatched;
                SearchQuery[0] = original;
                m_inputElements[firstLine] = saveInput;
            }

            return success;
        }

        /// <summary>
        /// Reads the status character at fieldPos; majorChange, notFound and notProvided count as
        /// changed, while minorChange, noChange and notChecked do not. E.g. status "00200000" with
        /// fieldPos 2 returns true.
        /// </summary>
        private bool FieldChanged(int fieldPos)
        {
            if (m_outData[(int)FieldIndex.FieldStatus][fieldPos] == (char)FieldStatus.majorChange ||
                 m_outData[(int)FieldIndex.FieldStatus][fieldPos] == (char)FieldStatus.notFound ||
                 m_outData[(int)FieldIndex.FieldStatus][fieldPos] == (char)FieldStatus.notProvided)
                 return true;

            return false;
        }

        private bool BadOutcodeChange()
        {
            // Flags an outcode change not from Royal Mail where the town was unchanged and the
            // score is below 80, if the street or more than one leading element changed.
            if (m_outData[(int)FieldIndex.PcChgLvl][0] == (char)PCChgLvl.outcode &&
               m_outData[(int)FieldIndex.PcChgTyp][0] != (char)PCChgTyp.royalMail &&
               m_outData[(int)FieldIndex.FieldStatus][(int)FieldPos.city] == (char)FieldStatus.noChange && m_matchcodeScore < 80)
            {
                if (FieldChanged((int)FieldPos.street))
                    return true;

                int count = 0;
                // Counts organisation, secondary, primary, street and locality; street is already
                // known unchanged here, so in practice two of the other four must have changed.
                for (int f = (int)FieldPos.organisation; f <= (int)FieldPos.locality; f++)
                {
                    if (FieldChanged(f))
                        count++;
                }

                if (count > 1)
                    return true;
            }

            return false;
        }

        private bool BadPostcodeChange()
        {
            // Requires a postcode-level change whose change type is not royalMail, with both the
            // primary and street statuses changed and a score below 80; all four must hold.
            if (m_outData[(int)FieldIndex.PcChgLvl][0] == (char)PCChgLvl.postcode &&
               m_outData[(int)FieldIndex.PcChgTyp][0] != (char)PCChgTyp.royalMail &&
               FieldChanged((int)FieldPos.primary) && FieldChanged((int)FieldPos.street) && m_matchcodeScore < 80)
                return true;

            return false;
        }

        /// <summary>
        /// A true result becomes Address.DowngradeScoreToTentative; the check reads only the
        /// current m_outData and the parsed score.
        /// </summary>
        private bool DowngradeAddressCheck(string[] WhereList, string[] SearchQuery)
        {
            if (BadOutcodeChange() || BadPostcodeChange())
                return true;

            // With no organisation, sub-building, number or building name the match cannot
            // identify a premise, so it is downgraded.
            if (String.IsNullOrEmpty(m_outData[(int)FieldIndex.Organisation]) &&
                String.IsNullOrEmpty(m_outData[(int)FieldIndex.SubBuilding]) &&
                String.IsNullOrEmpty(m_outData[(int)FieldIndex.BuildingNumber]) &&
                String.IsNullOrEmpty(m_outData[(int)FieldIndex.BuildingName]))
            {
                return true;
            }

            return false;
        }

        private void PostcodeAddress(Address address)
        {
            List<string> QueryArgNames = new List<string>();
            List<string> QueryArgValues = new List<string>();

            // Constuct query element and query
            QueryArgNames.Add("ADDR");
            // The address element always sits at index 0 of both arrays, which the retries rely on
            // when they replace SearchQuery[0].
            QueryArgValues.Add(GetInputAddress(address));

            if (m_nameMatching)
            {
                GetInputName(address, QueryArgNames, QueryArgValues);
            }

            string[] WhereList = QueryArgNames.ToArray();
            string[] SearchQuery = QueryArgValues.ToArray();

            // Empty when every input slot is empty; the exception sends the record down the
            // failure path in ProcessAddress.
            if (String.IsNullOrEmpty(SearchQuery[0]))
            {
                throw new Exception("The supplied address was empty.");
            }

            bool success = SubmitSearch(WhereList, SearchQuery);

            if (!success)
            {
                if (m_config.GBSettings.ResubmitFailures)
                {
                    // The swap retry is tried only for a successful result at premise match level;
                    // other unsuccessful results go straight to the duplicated street check when
                    // resubmission is on.
                    if (m_outData[(int)FieldIndex.ResCode][0] == (char)ResCode.success &&
                        m_outData[(int)FieldIndex.MatchLvl][0] == (char)MatchLvl.premise)
                    {
                        // 128 is locality alone unmatched and 192 is locality plus town, the cases
                        // where swapping the first two populated lines is tried.
                        if (m_elemsUnmatchedBitmap == 128 || m_elemsUnmatchedBitmap == 192)
                            success = TrySwapAddressLines(WhereList, SearchQuery);
                    }

                    // Runs whether or not the swap was attempted, as a second resubmission
                    // strategy.
                    if (!success)
                        success = CheckForDuplicatedStreetname(WhereList, SearchQuery);
                }
            }
            else
            {
                // Only a successful first search is checked for downgrade; resubmitted results are
                // never downgraded here.
                address.DowngradeScoreToTentative = DowngradeAddressCheck(WhereList, SearchQuery);
            }

            // Split after any resubmission so the vanity elements come from whichever search
            // result was kept.
            m_elementsWithVanity = m_outData[(int)FieldIndex.ElementsWithVanity].Split(new char[] { '\t' });
        }

        /// <summary>
        /// Runs a separate one-column search with the postcode as the only input and returns true
        /// only when the returned code equals the success character. It writes to its own array, so
        /// m_outData and the parsed values of the main search are left untouched.
        /// </summary>
        private bool ValidatePostcode(string postcode)
        {
            if (String.IsNullOrEmpty(postcode))
                return false;

            string[] WhereList = new string[1];
            string[] SearchQuery = new string[1];
            string[] RVmappings = new string[1];

            WhereList[0] = "POSTCODE";
            SearchQuery[0] = postcode;
            RVmappings[0] = "rescode";

            int choice = 1;

            string[] outdata = ClientApi.Search(ConnectHandle, choice, RVmappings, WhereList, SearchQuery, 10);

            if (outdata[0] == ((char)ResCode.success).ToString())
                return true;

            return false;
        }

        /// <summary>
        /// Chooses the organisation output: input kept when PreventCompanyUpdates is on; otherwise
        /// the matched value when present, else the input. With no input organisation the matched
        /// value is used. Department is always cleared.
        /// </summary>
        private void GetCompany(Address address)
        {
            string original = m_inputElements[(int)InputIndex.Organisation];
            string matchedOrganisation;

            if (m_config.GBSettings.KeepNonPAFData)
            {
                // The source depends on KeepNonPAFData, the same choice GetPAFElements makes for
                // the other elements.
                matchedOrganisation = address.OutputElements[AddressField.Organization] = m_elementsWithVanity[(int)FieldIndex.Organisation];
            }
            else
            {
                matchedOrganisation = address.OutputElements[AddressField.Organization] = m_outData[(int)FieldIndex.Organisation];
            }

            if (String.IsNullOrEmpty(original))
            {
                address.OutputElements[AddressField.Organization] = matchedOrganisation;
            }
            else
            {
                // Only when the element result has no organisation of its own is the building name
                // checked for a leading copy of the input organisation.
                if (String.IsNullOrEmpty(m_elementsWithVanity[(int)FieldIndex.Organisation]))
                {
                    if (!String.IsNullOrEmpty(m_elementsWithVanity[(int)FieldIndex.BuildingName]))
                    {
                        // StartsWith with ignoreCase true, so "acme ltd" in the input matches
                        // "ACME LTD ACME HOUSE" in the result.
                        if (m_elementsWithVanity[(int)FieldIndex.BuildingName].StartsWith(original, true, null))
                        {
                            // The input organisation plus one separator character is stripped from
                            // the building name; e.g. "ACME LTD ACME HOUSE" with "ACME LTD" leaves
                            // "ACME HOUSE".
                            if (m_elementsWithVanity[(int)FieldIndex.BuildingName].Length > original.Length + 1)
                                m_elementsWithVanity[(int)FieldIndex.BuildingName] = m_elementsWithVanity[(int)FieldIndex.BuildingName].Substring(original.Length + 1);
                            else
                            {
                                m_elementsWithVanity[(int)FieldIndex.BuildingName] = "";
                                // Clears the building bit (4) when the whole building name was the
                                // organisation.
                                m_elemsUnmatchedBitmap &= ~4;
                            }

                            m_elementsWithVanity[(int)FieldIndex.Organisation] = original;
                            // Marks organisation as unmatched since it came from input rather than
                            // the reference data.
                            m_elemsUnmatchedBitmap |= 1;
                        }
                    }
                }

                if (m_config.GBSettings.PreventCompanyUpdates)
                {
                    address.OutputElements[AddressField.Organization] = original;
                }
                else
                {
                    if (!String.IsNullOrEmpty(matchedOrganisation))
                        address.OutputElements[AddressField.Organization] = matchedOrganisation;
                    else
                        address.OutputElements[AddressField.Organization] = original;
                }
            }

            address.OutputElements[AddressField.Department] = "";
        }

        private bool MajorChange()
        {
            foreach (char status in m_outData[(int)FieldIndex.FieldStatus])
            {
                if (status == (char)FieldStatus.majorChange)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Copies the address elements from m_elementsWithVanity when KeepNonPAFData is on,
        /// otherwise from m_outData; both branches apply the same rules. A sub-building containing
        /// "P O BOX" in any case goes to PostBox instead, and a county equal to the town ignoring
        /// case is blanked.
        /// </summary>
        private void GetPAFElements(Address address)
        {
            if (m_config.GBSettings.KeepNonPAFData)
            {
                if (m_elementsWithVanity[(int)FieldIndex.SubBuilding].ToUpper().Contains("P O BOX"))
                {
                    address.OutputElements[AddressField.SubBuilding] = "";
                    address.OutputElements[AddressField.PostBox] = m_elementsWithVanity[(int)FieldIndex.SubBuilding];
                }
                else
                {
                    address.OutputElements[AddressField.SubBuilding] = m_elementsWithVanity[(int)FieldIndex.SubBuilding];
                    address.OutputElements[AddressField.PostBox] = "";
                }

                address.OutputElements[AddressField.Premise] = m_elementsWithVanity[(int)FieldIndex.BuildingNumber];
                // The same building name is written to both BuildingName and Building.
                address.OutputElements[AddressField.BuildingName] = address.OutputElements[AddressField.Building] = m_elementsWithVanity[(int)FieldIndex.BuildingName];
                address.OutputElements[AddressField.DependentThoroughfare] = m_elementsWithVanity[(int)FieldIndex.DepStreet];
                address.OutputElements[AddressField.Thoroughfare] = m_elementsWithVanity[(int)FieldIndex.Street];
                address.OutputElements[AddressField.DoubleDependentLocality] = m_elementsWithVanity[(int)FieldIndex.DepLocality];
                address.OutputElements[AddressField.DependentLocality] = m_elementsWithVanity[(int)FieldIndex.Locality];
                address.OutputElements[AddressField.Town] = m_elementsWithVanity[(int)FieldIndex.PostTown];
                address.OutputElements[AddressField.Region] = m_elementsWithVanity[(int)FieldIndex.County];

                if (address.OutputElements[AddressField.Region].ToUpper().CompareTo(address.OutputElements[AddressField.Town].ToUpper()) == 0)
                {
                    address.OutputElements[AddressField.Region] = "";
                }
            }
            else
            {
                if (m_outData[(int)FieldIndex.SubBuilding].ToUpper().Contains("P O BOX"))
                {
                    address.OutputElements[AddressField.SubBuilding] = "";
                    address.OutputElements[AddressField.PostBox] = m_outData[(int)FieldIndex.SubBuilding];
                }
                else
                {
                    address.OutputElements[AddressField.SubBuilding] = m_outData[(int)FieldIndex.SubBuilding];
                    address.OutputElements[AddressField.PostBox] = "";
                }

                address.OutputElements[AddressField.Premise] = m_outData[(int)FieldIndex.BuildingNumber];
                address.OutputElements[AddressField.BuildingName] = address.OutputElements[AddressField.Building] = m_outData[(int)FieldIndex.BuildingName];
                address.OutputElements[AddressField.DependentThoroughfare] = m_outData[(int)FieldIndex.DepStreet];
                address.OutputElements[AddressField.Thoroughfare] = m_outData[(int)FieldIndex.Street];
                address.OutputElements[AddressField.DoubleDependentLocality] = m_outData[(int)FieldIndex.DepLocality];
                address.OutputElements[AddressField.DependentLocality] = m_outData[(int)FieldIndex.Locality];
                address.OutputElements[AddressField.Town] = m_outData[(int)FieldIndex.PostTown];
                address.OutputElements[AddressField.Region] = m_outData[(int)FieldIndex.County];

                if (address.OutputElements[AddressField.Region].ToUpper().CompareTo(address.OutputElements[AddressField.Town].ToUpper()) == 0)
                {
                    address.OutputElements[AddressField.Region] = "";
                }
            }

            // The postcode and fixed postcode always come from m_outData, whatever KeepNonPAFData
            // says.
            address.OutputElements[AddressField.Postcode] = m_outData[(int)FieldIndex.Postcode];

            // Cleared first so each record starts without a suffix and only the rules below can
            // set one.
            address.OutputElements[AddressField.DeliveryPointSuffix] = "";
            // A nine-character fixed postcode carries the delivery point suffix in its last two
            // characters, e.g. "AB1 2CDXY" gives "XY".
            if (m_outData[(int)FieldIndex.FixedPostcode].Length == 9 &&
                (!m_DPSOnly || m_outData[(int)FieldIndex.PcChgLvl][0] == (char)PCChgLvl.noChange))
            {
                address.OutputElements[AddressField.DeliveryPointSuffix] = m_outData[(int)FieldIndex.FixedPostcode].Substring(7, 2);

                if (!m_config.GBSettings.OutputDefaultDPS && address.OutputElements[AddressField.DeliveryPointSuffix] == m_defaultDPS)
                {
                    address.OutputElements[AddressField.DeliveryPointSuffix] = "";
                }
            }
            else if (m_config.GBSettings.OutputDefaultDPS)
            {
                if (m_outData[(int)FieldIndex.FixedPostcode].Length == 7)
                {
                    address.OutputElements[AddressField.DeliveryPointSuffix] = m_defaultDPS;
                }
                else if (m_outData[(int)FieldIndex.InPcLvl][0] == (char)PCLvl.postcode ||
                         m_outData[(int)FieldIndex.InPcLvl][0] == (char)PCLvl.dps)
                {
                    // An extra single-field search checks the input postcode before the default
                    // suffix is given.
                    if (ValidatePostcode(m_inputElements[(int)InputIndex.Postcode]))
                    {
                        address.OutputElements[AddressField.DeliveryPointSuffix] = m_defaultDPS;
                    }
                }
            }

            address.OutputElements[AddressField.StreetOnly] = MakeStreetOnly(address.OutputElements[AddressField.Premise], address.OutputElements[AddressField.Thoroughfare]);

            address.OutputElements[AddressField.Barcode] = m_outData[(int)FieldIndex.Barcode];
        }

        /// <summary>
        /// Premise and thoroughfare joined by one space: "10" and "HIGH ST" give "10 HIGH ST"; an
        /// empty thoroughfare gives the premise alone, and both empty give "".
        /// </summary>
        private string MakeStreetOnly(string premise, string thoroughfare)
        {
            if (!String.IsNullOrEmpty(thoroughfare))
            {
                if (String.IsNullOrEmpty(premise))
                    return thoroughfare;
                else
                    return premise + " " + thoroughfare;
            }
            else if (!String.IsNullOrEmpty(premise))
            {
                return premise;
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Fills Address1 upward: the company first unless output columns define it, then the
        /// tab-separated result lines, with the input organisation stripped from the front of the
        /// first line; e.g. organisation "ACME LTD" and first line "ACME LTD 1 HIGH ST" give "1
        /// HIGH ST".
        /// </summary>
        private void GetAddressLines(Address address)
        {
            AddressField outputElemField;
            int elemNo = 0;
            int srcElemNo = 0;
            string original = m_inputElements[(int)InputIndex.Organisation];
            string[] elementVanityData = m_outData[(int)FieldIndex.Address].Split(new char[] { '\t' });

            if (elementVanityData.Length > 0)
            {
                // Case-insensitive prefix test, matching GetCompany, so the company placed on
                // Address1 is not repeated on the next line.
                if (!String.IsNullOrEmpty(original) && elementVanityData[0].StartsWith(original, true, null))
                {
                    if (elementVanityData[0].Length > original.Length + 1)
                        elementVanityData[0] = elementVanityData[0].Substring(original.Length + 1);
                    else
                        elementVanityData[0] = "";

                    // When the whole first line was the organisation it is skipped so the company
                    // is not repeated.
                    if (elementVanityData[0].Length == 0) // we've consumed the 'organisation' element
                        srcElemNo = 1;
                }

                if (m_config.DatabaseSettings == null || !m_config.DatabaseSettings.OutputSettings.CompanyDefinedInOutput)
                {
                    string company = address.GetOutputElement(AddressField.Organization);

                    if (!String.IsNullOrEmpty(company))
                    {
                        // Adding elemNo to Address1 picks the nth line field, e.g. elemNo 2 gives
                        // the field two places after Address1.
                        outputElemField = (AddressField)((int)AddressField.Address1 + elemNo);
                        address.OutputElements[outputElemField] = company;
                        elemNo++;
                    }
                }

                for (int i = srcElemNo; i < elementVanityData.Length; i++)
                {
                    outputElemField = (AddressField)((int)AddressField.Address1 + elemNo);
                    address.OutputElements[outputElemField] = elementVanityData[i];
                    elemNo++;
                }
            }

            // Unused lines up to Address8 are blanked so no earlier value stays in the output.
            while (elemNo < 8)
            {
                outputElemField = (AddressField)((int)AddressField.Address1 + elemNo);
                address.OutputElements[outputElemField] = "";
                elemNo++;
            }
        }

        /// <summary>
        /// Sets UpgradeScoreToGood for the organisation-only premise cases, adjusts a score of 100
        /// by the element bitmaps, and writes the result as Score; m_matchcodeScore itself is
        /// changed, so the adjusted value is what stays for this record.
        /// </summary>
        private void GetScore(Address address)
        {
            if (m_outData[(int)FieldIndex.ResCode][0] == (char)ResCode.success &&
               m_outData[(int)FieldIndex.MatchLvl][0] == (char)MatchLvl.premise &&
               m_outData[(int)FieldIndex.AddKey] == "00000000" &&
               !String.IsNullOrEmpty(m_inputElements[(int)InputIndex.Organisation]))
            {
                // A premise match without an address key where only the organisation was missing
                // or unmatched is upgraded to good.
                if ((m_outData[(int)FieldIndex.FieldStatus][(int)FieldPos.organisation] == (char)FieldStatus.notProvided && m_elemsUnmatchedBitmap == 4)
                    || (m_outData[(int)FieldIndex.FieldStatus][(int)FieldPos.organisation] == (char)FieldStatus.notFound && m_elemsUnmatchedBitmap == 1))
                {
                    address.UpgradeScoreToGood = true;
                }
            }

            // A score of 100 becomes 110 minus one for each matched run followed by an unmatched
            // element; e.g. matched, unmatched, matched, unmatched gives 108.
            if (m_matchcodeScore == 100)
            {
                m_matchcodeScore += 10;
                bool doingFields = false;

                // With only street matched and town unmatched, street sets doingFields and town
                // takes one point off, giving 109; an unmatched element with no match before it
                // costs nothing.
                for (ElementShifts field = ElementShifts.organisation; field < ElementShifts.postcode; ++field)
                {
                    if ((m_elemsMatchedBitmap & (1 << (int)field)) > 0)
                    {
                        doingFields = true;
                    }

                    if ((m_elemsUnmatchedBitmap & (1 << (int)field)) > 0)
                    {
                        if (doingFields)
                        {
                            m_matchcodeScore--;
                        }

                        doingFields = false;
                    }
                }
            }

            address.OutputElements[AddressField.Score] = m_matchcodeScore.ToString();
        }

        private void GetExtraData(Address address)
        {
            // With this key value the address key output is blank; otherwise it is the address key
            // followed directly by the organisation key.
            if (m_outData[(int)FieldIndex.AddKey] == "00000000")
            {
                address.OutputElements[AddressField.AddressKey] = "";
            }
            else
            {
                address.OutputElements[AddressField.AddressKey] = m_outData[(int)FieldIndex.AddKey] + m_outData[(int)FieldIndex.OrgKey];
            }

            if (String.IsNullOrEmpty(m_outData[(int)FieldIndex.Easting]))
            {
                address.OutputElements[AddressField.Easting] = "";
            }
            else
            {
                // Appending "0" multiplies the easting by ten, e.g. "45123" becomes "451230".
                address.OutputElements[AddressField.Easting] = m_outData[(int)FieldIndex.Easting] + "0";
            }

            if (String.IsNullOrEmpty(m_outData[(int)FieldIndex.Northing]))
            {
                address.OutputElements[AddressField.Northing] = "";
            }
            else
            {
                address.OutputElements[AddressField.Northing] = m_outData[(int)FieldIndex.Northing] + "0";
            }

            // The flag and score steps must follow the search result mapping above but precede
            // Address.Score in ProcessAddress.
            address.OutputElements[AddressField.CountryCode] = m_outData[(int)FieldIndex.CountryCode];

            GetMatchLevelFlag(address);
            GetScore(address);

            // Compares the whole column with "0"; for no match the postcode update and
            // reformatting flags are not written in this call, and GenerateErrorCode falls back to
            // spaces for any that are absent.
            if (m_outData[(int)FieldIndex.MatchLvl] != "0")
            {
                GetPostcodeUpdateFlag(address);
                GetReformattingFlags(address);
            }

            // Extra requested columns are passed through as overlay data keyed by their
            // lower-cased request string.
            for (int i = m_firstOverlayData; i < m_requiredFields.Length; ++i)
            {
                address.SetOverlayData(m_requiredFields[i].ToLower(), m_outData[i]);
            }

            address.OutputElements[AddressField.Country] = m_outData[(int)FieldIndex.CountryName];
            address.OutputElements[AddressField.ISO3166_2] = m_outData[(int)FieldIndex.ISO3166_2];
            address.OutputElements[AddressField.ISO3166_3] = m_outData[(int)FieldIndex.ISO3166_3];
            address.OutputElements[AddressField.ISO3166_N] = m_outData[(int)FieldIndex.ISO3166_N];
            address.OutputElements[AddressField.Latitude] = m_outData[(int)FieldIndex.Latitude];
            address.OutputElements[AddressField.Longitude] = m_outData[(int)FieldIndex.Longitude];
        }

        /// <summary>
        /// Copies the names results to output; the title comes from the input when one was given,
        /// and a middle name of a single space becomes empty. Each NameFlags letter is V or C from
        /// the NFLAG bits, else A when the result has a value, else R when the input had one, else
        /// X; the title has no R case. E.g. NFLAG 68 (64 + 4) with a gender value and no middle
        /// name gives "AVXV".
        /// </summary>
        private void GetNamesData(Address address)
        {
            address.OutputElements[AddressField.FullName] = m_outData[m_firstNamesField + (int)NamesFieldIndex.eName];

            if (m_inputNameElements[(int)NamesFieldIndex.eTitle] != "")
            {
                address.OutputElements[AddressField.Prefix] = m_inputNameElements[(int)NamesFieldIndex.eTitle];
            }
            else
            {
                address.OutputElements[AddressField.Prefix] = m_outData[m_firstNamesField + (int)NamesFieldIndex.eTitle];
            }

            address.OutputElements[AddressField.LastName] = m_outData[m_firstNamesField + (int)NamesFieldIndex.eSurname];
            address.OutputElements[AddressField.FirstNames] = m_outData[m_firstNamesField + (int)NamesFieldIndex.eForename];

            if (m_outData[m_firstNamesField + (int)NamesFieldIndex.eMidname] == " ")
            {
                address.OutputElements[AddressField.MiddleNames] = "";
            }
            else
            {
                address.OutputElements[AddressField.MiddleNames] = m_outData[m_firstNamesField + (int)NamesFieldIndex.eMidname];
            }

            address.OutputElements[AddressField.Gender] = m_outData[m_firstNamesField + (int)NamesFieldIndex.eGender];
            address.OutputElements[AddressField.DateOfBirth] = m_outData[m_firstNamesField + (int)NamesFieldIndex.eDOB];
            address.OutputElements[AddressField.OnEditedER] = m_outData[m_firstNamesField + (int)NamesFieldIndex.eOEER];
            address.OutputElements[AddressField.NameScore] = m_outData[m_firstNamesField + (int)NamesFieldIndex.nScore];

            int nameFieldData = 0;
            // On parse failure the flags stay 0, so each name part falls back to the value-based
            // letters.
            Int32.TryParse(m_outData[m_firstNamesField + (int)NamesFieldIndex.nFlag], out nameFieldData);

            char titleFlag = 'X';
            char foreNameFlag = 'X';
            char middleNameFlag = 'X';
            char surnameFlag = 'X';

            // Title
            if ((nameFieldData & 1) == 1)
                titleFlag = 'V';
            else if ((nameFieldData & 2) == 2)
                titleFlag = 'C';
            else if ((m_outData[m_firstNamesField + (int)NamesFieldIndex.eGender] != " ") &&
                (m_outData[m_firstNamesField + (int)NamesFieldIndex.eGender] != ""))
                titleFlag = 'A';
            // Forename
            if ((nameFieldData & 4) == 4)
                foreNameFlag = 'V';
            else if ((nameFieldData & 8) == 8)
                foreNameFlag = 'C';
            else if (m_outData[m_firstNamesField + (int)NamesFieldIndex.eForename] != "")
                foreNameFlag = 'A';
            else if (m_inputNameElements[(int)NamesFieldIndex.eForename] != "")
                foreNameFlag = 'R';
            // MiddleName
            if ((nameFieldData & 16) == 16)
                middleNameFlag = 'V';
            else if ((nameFieldData & 32) == 32)
                middleNameFlag = 'C';
            else if ((m_outData[m_firstNamesField + (int)NamesFieldIndex.eMidname] != " ") &&
                (m_outData[m_firstNamesField + (int)NamesFieldIndex.eMidname] != ""))
                middleNameFlag = 'A';
            else if (m_inputNameElements[(int)NamesFieldIndex.eMidname] != "")
                middleNameFlag = 'R';
            // Surname
            if ((nameFieldData & 64) == 64)
                surnameFlag = 'V';
            else if ((nameFieldData & 128) == 128)
                surnameFlag = 'C';
            else if (m_outData[m_firstNamesField + (int)NamesFieldIndex.eSurname] != "")
                surnameFlag = 'A';
            else if (m_inputNameElements[(int)NamesFieldIndex.eSurname] != "")
                surnameFlag = 'R';

            address.OutputElements[AddressField.NameFlags] = $"{titleFlag}{foreNameFlag}{middleNameFlag}{surnameFlag}";
        }

        /// <summary>
        /// Starts at "NOMA" and overrides only for success, ambiguous and foreign result codes. On
        /// success, coding level ' ' with match level town or street gives "PART"; postal-code
        /// coding gives "PREM" only for a premise or organisation match with a real address key,
        /// else "PCOD"; household or person coding always gives "PREM".
        /// </summary>
        private void GetMatchLevelFlag(Address address)
        {
            address.OutputElements[AddressField.MatchLevel] = "NOMA";

            switch (m_outData[(int)FieldIndex.ResCode][0])
            {
                case (char)ResCode.success:
                    {
                        switch (m_outData[(int)FieldIndex.CodingLvl][0])
                        {
                            case (char)CodingLvl.none:
                                {
                                    switch (m_outData[(int)FieldIndex.MatchLvl][0])
                                    {
                                        case (char)MatchLvl.noMatch:
                                            break;
                                        case (char)MatchLvl.town:
                                        case (char)MatchLvl.street:
                                            address.OutputElements[AddressField.MatchLevel] = "PART";
                                            break;
                                        case (char)MatchLvl.premise:
                                        case (char)MatchLvl.organisation:
                                            if (m_outData[(int)FieldIndex.AddKey] == "00000000")
                                            {
                                                address.OutputElements[AddressField.MatchLevel] = "PCOD";
                                            }
                                            else
                                            {
                                                address.OutputElements[AddressField.MatchLevel] = "PREM";
                                            }
                                            break;
                                    }
                                    break;
                                }
                            case (char)CodingLvl.postalCode:
                                {
                                    if (m_outData[(int)FieldIndex.MatchLvl][0] == (char)MatchLvl.premise ||
                                        m_outData[(int)FieldIndex.MatchLvl][0] == (char)MatchLvl.organisation)
                                    {
                                        if (m_outData[(int)FieldIndex.AddKey] == "00000000")
                                        {
                                            address.OutputElements[AddressField.MatchLevel] = "PCOD";
                                        }
                                        else
                                        {
                                            address.OutputElements[AddressField.MatchLevel] = "PREM";
                                        }
                                    }
                                    else
                                    {
                                        address.OutputElements[AddressField.MatchLevel] = "PCOD";
                                    }

                                    break;
                                }
                            case (char)CodingLvl.household:
                            case (char)CodingLvl.person:
                                {
                                    address.OutputElements[AddressField.MatchLevel] = "PREM";
                                    break;
                                }
                        }
                        break;
                    }
                case (char)ResCode.ambiguous:
                    {
                        // Whole-column comparison: an ambiguous result with any match level other
                        // than "0" becomes "PART", otherwise it stays "NOMA".
                        if (m_outData[(int)FieldIndex.MatchLvl] != "0")
                        {
                            address.OutputElements[AddressField.MatchLevel] = "PART";
                        }
                        break;
                    }
                case (char)ResCode.foreign:
                    address.OutputElements[AddressField.MatchLevel] = "FORN";
                    break;
            }
        }

        /// <summary>
        /// Maps the change level character to a four-character pattern; an unrecognised character
        /// writes nothing, and GenerateErrorCode then uses a single space if the field was never
        /// set.
        /// </summary>
        private void GetPostcodeUpdateFlag(Address address)
        {
            switch (m_outData[(int)FieldIndex.PcChgLvl][0])
            {
                case (char)PCChgLvl.noPostcode: address.OutputElements[AddressField.PostcodeUpdate] = "    "; break;
                case (char)PCChgLvl.noOutput: address.OutputElements[AddressField.PostcodeUpdate] = "----"; break;
                case (char)PCChgLvl.noInput: address.OutputElements[AddressField.PostcodeUpdate] = "++++"; break;
                case (char)PCChgLvl.noChange: address.OutputElements[AddressField.PostcodeUpdate] = "===="; break;
                case (char)PCChgLvl.postcode: address.OutputElements[AddressField.PostcodeUpdate] = "===C"; break;
                case (char)PCChgLvl.sector: address.OutputElements[AddressField.PostcodeUpdate] = "==CC"; break;
                case (char)PCChgLvl.outcode: address.OutputElements[AddressField.PostcodeUpdate] = "=CCC"; break;
                case (char)PCChgLvl.area:
                    address.OutputElements[AddressField.PostcodeUpdate] = "CCCC"; break;
            }
        }

        /// <summary>
        /// Parsing fails with an exception on a non-numeric VanityFlags, which ProcessAddress turns
        /// into a failed record. E.g. "5" sets extraArea and leaves 1, so all three flags start as
        /// "X" and unmatched positions get "R"; "2" gives "D" everywhere.
        /// </summary>
        private void GetReformattingFlags(Address address)
        {
            // Bit 4 is taken out first so the remaining value 1, 2 or 3 selects R, D or S.
            int passingFlags = Int32.Parse(m_outData[(int)FieldIndex.VanityFlags]);
            bool extraArea = false;

            if ((passingFlags & 4) == 4)
            {
                extraArea = true;
                passingFlags -= 4;
            }

            string reformatedStatus = "X";

            if (passingFlags == 2)
                reformatedStatus = "D";

            address.OutputElements[AddressField.LeadingFlag] = reformatedStatus;
            address.OutputElements[AddressField.NonLeadingFlag] = reformatedStatus;
            address.OutputElements[AddressField.TrailingFlag] = reformatedStatus;

            // D applies to all three positions; S or R are applied only where an unmatched element
            // follows.
            if (passingFlags == 3)
                reformatedStatus = "S";
            else if (passingFlags == 1)
                reformatedStatus = "R";

            // Unmatched elements before any matched one set LeadingFlag; after a match at street
            // or earlier they set NonLeadingFlag, and after a match beyond street TrailingFlag.
            // E.g. matched building then unmatched locality sets NonLeadingFlag.
            CPIPosition cpiPosition = CPIPosition.leading;
            bool doingFields = false;
            int failures = 0;
            ElementShifts field = ElementShifts.organisation;
            // With company updates prevented, the organisation bit is left out of the flag scan.
            if (m_config.GBSettings.PreventCompanyUpdates)
            {
                field = ElementShifts.subBuilding;
            }
            for (; field < ElementShifts.postcode; ++field)
            {
                if ((m_elemsMatchedBitmap & (1 << (int)field)) > 0)
                {
                    doingFields = true;
                    if (field > ElementShifts.street)
                    {
                        cpiPosition = CPIPosition.trailing;
                    }
                    else
                    {
                        cpiPosition = CPIPosition.nonLeading;
                    }
                }

                if ((m_elemsUnmatchedBitmap & (1 << (int)field)) > 0)
                {
                    if (doingFields)
                    {
                        failures++;
                    }

                    doingFields = false;

                    switch (cpiPosition)
                    {
                        case CPIPosition.leading: address.OutputElements[AddressField.LeadingFlag] = reformatedStatus; break;
                        case CPIPosition.nonLeading:
                            address.OutputElements[AddressField.NonLeadingFlag] = reformatedStatus;
                            if (extraArea)
                            {
                                address.OutputElements[AddressField.NonLeadingFlag] = "R";
                            }
                            break;
                        case CPIPosition.trailing: address.OutputElements[AddressField.TrailingFlag] = reformatedStatus; break;
                    }
                }
            }

            // "O" for a foreign result code and "F" for every other code.
            if (m_outData[(int)FieldIndex.ResCode][0] == (char)ResCode.foreign)
            {
                address.OutputElements[AddressField.ExtentFlag] = "O";
            }
            else
            {
                address.OutputElements[AddressField.ExtentFlag] = "F";
            }

            // Each flag comes from one status character, so FIELDSTATUS must be at least eight
            // characters long for these reads.
            address.OutputElements[AddressField.PremiseFlag] = GetReformatFlag(m_outData[(int)FieldIndex.FieldStatus][(int)FieldPos.primary]);
            address.OutputElements[AddressField.StreetFlag] = GetReformatFlag(m_outData[(int)FieldIndex.FieldStatus][(int)FieldPos.street]);
            address.OutputElements[AddressField.LocalityFlag] = GetReformatFlag(m_outData[(int)FieldIndex.FieldStatus][(int)FieldPos.locality]);
            // Locality, town and region combine with precedence X over A over C over V.
            address.OutputElements[AddressField.LocalityFlag] = CombineFlags(address.OutputElements[AddressField.LocalityFlag], GetReformatFlag(m_outData[(int)FieldIndex.FieldStatus][(int)FieldPos.city]));
            address.OutputElements[AddressField.LocalityFlag] = CombineFlags(address.OutputElements[AddressField.LocalityFlag], GetReformatFlag(m_outData[(int)FieldIndex.FieldStatus][(int)FieldPos.region]));
            address.OutputElements[AddressField.PostcodeFlag] = GetReformatFlag(m_outData[(int)FieldIndex.FieldStatus][(int)FieldPos.postalCode]);

            // A recognised change level overrides the postcode flag taken from FIELDSTATUS; an
            // unrecognised one leaves that earlier value.
            switch (m_outData[(int)FieldIndex.PcChgLvl][0])
            {
                case (char)PCChgLvl.noPostcode: address.OutputElements[AddressField.PostcodeFlag] = "X"; break;
                case (char)PCChgLvl.noOutput: address.OutputElements[AddressField.PostcodeFlag] = "R"; break;
                case (char)PCChgLvl.noInput: address.OutputElements[AddressField.PostcodeFlag] = "A"; break;
                case (char)PCChgLvl.noChange: address.OutputElements[AddressField.PostcodeFlag] = "V"; break;
                case (char)PCChgLvl.area:
                case (char)PCChgLvl.outcode:
                case (char)PCChgLvl.postcode:
                case (char)PCChgLvl.sector:
                    address.OutputElements[AddressField.PostcodeFlag] = "C"; break;
            }
        }

        /// <summary>
        /// Keeps whichever argument ranks higher, checking the first argument first at each rank;
        /// e.g. "V" and "C" give "C", "A" and "X" give "X", and two "V" values give the first.
        /// </summary>
        private string CombineFlags(string cummulative, string addition)
        {
            // Reads the first character, so both arguments must be non-empty.
            if (cummulative[0] == 'X')
                return cummulative;

            if (addition[0] == 'X')
                return addition;

            if (cummulative[0] == 'A')
                return cummulative;

            if (addition[0] == 'A')
                return addition;

            if (cummulative[0] == 'C')
                return cummulative;

            if (addition[0] == 'C')
                return addition;

            return cummulative;
        }

        /// <summary>
        /// Unchanged and unchecked both map to V, minor and major changes to C, not found to X, not
        /// provided to A; any other character also gives X.
        /// </summary>
        private string GetReformatFlag(char ElementFieldStatus)
        {
            switch (ElementFieldStatus)
            {
                case (char)FieldStatus.noChange: return "V";
                case (char)FieldStatus.minorChange:
                case (char)FieldStatus.majorChange:
                    return "C";
                case (char)FieldStatus.notChecked: return "V";
                case (char)FieldStatus.notFound: return "X";
                case (char)FieldStatus.notProvided: return "A";
            }
            return "X";
        }

        /// <summary>
        /// Passing Individual or Address gives DeliveryPoint, or Premise when the address key
        /// equals the sentinel. Postcode and None map the match level, with None also giving Region
        /// for an ambiguous non-match at area or outcode postcode level. Every other case is
        /// Unknown.
        /// </summary>
        private Scorer.VerifiedLevels GetVerifiedLevel(Address address)
        {
            switch (address.ScoreInfo.PassingLevel)
            {
                case addressing.Scoring.Scorer.PassingLevels.Individual:
                case addressing.Scoring.Scorer.PassingLevels.Address:
                    {
                        if (m_outData[(int)FieldIndex.AddKey] != "00000000")
                            return addressing.Scoring.Scorer.VerifiedLevels.DeliveryPoint;
                        else
                            return addressing.Scoring.Scorer.VerifiedLevels.Premise;
                    }
                case addressing.Scoring.Scorer.PassingLevels.Postcode:
                    {
                        switch (m_outData[(int)FieldIndex.MatchLvl][0])
                        {
                            case (char)MatchLvl.street: return addressing.Scoring.Scorer.VerifiedLevels.Thoroughfare;
                            case (char)MatchLvl.premise:
                            case (char)MatchLvl.organisation:
                                {
                                    return addressing.Scoring.Scorer.VerifiedLevels.Premise;
                                }
                            default: return addressing.Scoring.Scorer.VerifiedLevels.Town;
                        }
                    }
                case addressing.Scoring.Scorer.PassingLevels.None:
                    {
                        switch (m_outData[(int)FieldIndex.MatchLvl][0])
                        {
                            case (char)MatchLvl.noMatch:
                                if (m_outData[(int)FieldIndex.ResCode][0] == (char)ResCode.ambiguous)
                                {
                                    if (m_outData[(int)FieldIndex.PcLvl][0] == (char)PCLvl.area ||
                                        m_outData[(int)FieldIndex.PcLvl][0] == (char)PCLvl.outcode)
                                        return Scorer.VerifiedLevels.Region;
                                    else
                                        return Scorer.VerifiedLevels.Unknown;
                                }
                                else
                                    return Scorer.VerifiedLevels.Unknown;
                            case (char)MatchLvl.town: return Scorer.VerifiedLevels.Town;
                            case (char)MatchLvl.street: return Scorer.VerifiedLevels.Thoroughfare;
                            case (char)MatchLvl.premise:
                            case (char)MatchLvl.organisation:
                                {
                                    return Scorer.VerifiedLevels.Premise;
                                }
                            default: return Scorer.VerifiedLevels.Unknown;
                        }
                    }
                default:
                    {
                        return Scorer.VerifiedLevels.Unknown;
                    }
            }
        }


        private void GenerateErrorCode(Address address)
        {
            // Missing fields fall back to spaces of their usual width, so with every field set the
            // code is 4 + 1 + 4 + 8 = 17 characters.
            string matchLevel = ReadOutputField(address, AddressField.MatchLevel, "    ");
            string postcodeUpdate = ReadOutputField(address, AddressField.PostcodeUpdate, " ");

            string premiseChange = ReadOutputField(address, AddressField.PremiseFlag, " ");
            string streetChange = ReadOutputField(address, AddressField.StreetFlag, " ");
            string localityChange = ReadOutputField(address, AddressField.LocalityFlag, " ");
            string postcodeChange = ReadOutputField(address, AddressField.PostcodeFlag, " ");

            string premiseCorrection = ReadOutputField(address, AddressField.LeadingFlag, " ");
            string streetCorrection = ReadOutputField(address, AddressField.NonLeadingFlag, " ");
            string localityCorrection = ReadOutputField(address, AddressField.TrailingFlag, " ");

            string newMailingStatus = ReadOutputField(address, AddressField.ExtentFlag, " ");

            // The code is match level, first letter of the passing level, postcode update, four
            // change flags, three correction flags and the extent flag, concatenated in this
            // order.
            address.OutputElements[AddressField.ErrorCode] = $"{matchLevel}{address.ScoreInfo.PassingLevel.ToString()[0]}{postcodeUpdate}{premiseChange}{streetChange}{localityChange}{postcodeChange}{premiseCorrection}{streetCorrection}{localityCorrection}{newMailingStatus}";
            // The same string goes to ScoreInfo.ErrorCode, and the verified level is worked out
            // last from the passing level and m_outData.
            address.ScoreInfo.ErrorCode = address.OutputElements[AddressField.ErrorCode];
            address.ScoreInfo.VerifiedLevel = GetVerifiedLevel(address);
        }

        /// <summary>
        /// Removes at most one postcode or outcode from the input fields and writes the shortened
        /// value back; text around it stays, so "TOWN AB1 2CD" becomes "TOWN " with its trailing
        /// space.
        /// </summary>
        public void RemovePostcodeFromInputAddress(Address address)
        {
            bool isFirstLine = true;
            Match match;

            // Fields are scanned from county upward; only the first non-empty field may have a
            // postcode or outcode anywhere, later ones must have it at the end.
            foreach (string fieldName in addressFields)
            {
                // Field names the record does not carry are skipped without affecting isFirstLine.
                if (address.ContainsInputElement(fieldName))
                {
                    string value = address.GetInputElement(fieldName);

                    if (!string.IsNullOrEmpty(value))
                    {
                        if (isFirstLine)
                        {
                            match = lastLineRegex.Match(value);
                        }
                        else
                        {
                            match = anyLineRegex.Match(value);
                        }

                        if (match.Success)
                        {
                            address.SetInputElement(fieldName, value.Remove(match.Index, match.Length));
                            // Stops after the first removal, so at most one postcode is taken out.
                            break;
                        }
                        else
                        {
                            // Only a non-empty field without a match moves the scan to the
                            // end-anchored pattern; empty fields leave it unchanged.
                            isFirstLine = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the stored value whenever the key exists, even an empty one, so an empty flag
        /// shortens the error code instead of becoming a space.
        /// </summary>
        private string ReadOutputField(Address address, AddressField addressField, string returnThisIfMissing)
        {
            if (address.OutputElements.ContainsKey(addressField))
                return address.OutputElements[addressField];

            return returnThisIfMissing;
        }
    }
}
