/*
 * Looks up records for an address by a zip-plus-4 key and copies the first record's fields into
 * the address's TIGER output elements. The constructor runs Initialise, which checks that both
 * data files exist and builds the TigerLookup. A failure there is stored as a flag and a message
 * rather than thrown, so each later Lookup reports it for that address. Lookup checks the score,
 * builds the key with GetFormattedZip from either the corrected output or the raw input, and fills
 * every TIGER field. It writes the record's values, or empties with "No TIGER data found", or
 * empties with the caught exception's message.
 */
using System;
using System.Collections.Generic;
using static addressing.APIConfiguration.DatatechConfiguration;
using CSTiger;
using System.IO;
using addressing.APIConfiguration;
using static addressing.APIConfiguration.FieldDictionary;
using addressing.Core;
using addressing.Scoring;


namespace addressing.Core
{
	public class TIGERDataGenerator
	{
        #region members

        /// <summary>
        /// Assigned at the start of Initialise, before the file check, so it is set even when
        /// initialisation fails; FormatPlus4 and Lookup read their flags from it.
        /// </summary>
        private TIGERDataConfiguration m_tigerConfig;
        /// <summary>
        /// Built only when Initialise gets past the file check and stays null otherwise, which is
        /// why Lookup tests m_isInitialised before using it.
        /// </summary>
        private TigerLookup m_tigerLookup;
        private bool m_isInitialised;
        /// <summary>
        /// Holds "Initialized" on success or the caught exception's message on failure; Lookup puts
        /// it into its not-initialised error.
        /// </summary>
        private string m_initialisationMessage;
        /// <summary>
        /// Hyphen and space are removed by StripSeparators and also used, in that order, to split a
        /// raw zip that carries a partial plus4.
        /// </summary>
        private readonly char[] ZipSeparators = new char[] { '-', ' ' };
        
        /// <summary>
        /// Both names must exist in the data directory, or Initialise fails.
        /// </summary>
        string[] m_tigerFiles = { "tiger.dat", "tiger.idx" };
        #endregion

        #region properties
        
        public bool IsInitialised
        {
            get { return m_isInitialised; }
        }

        public string InitialisationMessage
        {
            get { return m_initialisationMessage; }
        }
        #endregion

        #region constructors

        /// <summary>
        /// Does not throw when the files are missing or the lookup cannot be built; callers learn
        /// this through IsInitialised and InitialisationMessage.
        /// </summary>
        public TIGERDataGenerator(string acmDataPath, TIGERDataConfiguration tigerConfig)
        {
            Initialise(acmDataPath, tigerConfig);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Replaces the value with "0000" only when it is null, empty or not exactly four
        /// characters and AppendDefaultPlus4 is on. With the setting off, "12" passes through
        /// unchanged. Characters are not checked, so "12ab" is kept.
        /// </summary>
        private void FormatPlus4(ref string plus4)
        {

            if ((string.IsNullOrEmpty(plus4) || plus4.Length != 4) &&
               (m_tigerConfig.AppendDefaultPlus4))
            {
                plus4 = "0000";
            }
        }


        /// <summary>
        /// Removes every hyphen and space, so "12345-6789" becomes "123456789"; zip must not be
        /// null, as Replace is called on it.
        /// </summary>
        private void StripSeparators(ref string zip)
        {
            foreach (char sep in ZipSeparators)
            {
                zip = zip.Replace(sep.ToString(),"");
            }                                        
        }

        /// <summary>
        /// Returns the lookup key as zip followed by plus4. The corrected branch takes both parts
        /// from the output elements without any length check. The raw branch strips separators and
        /// decides by the remaining length.
        /// </summary>
        private string GetFormattedZip(Address address, bool addressIsCorrected)
        {
            string zip = string.Empty;
            string plus4 = string.Empty;
            string record = string.Empty;

            if (addressIsCorrected)
            {
                zip = address.GetOutputElement(AddressField.PostcodePrimary).Trim();
                plus4 = address.GetOutputElement(AddressField.PostcodeSecondary).Trim();
                FormatPlus4(ref plus4);
            }
            else
            {
                // The unstripped value is kept in inputZip because the six-to-eight-character case
                // has to split on the separators that StripSeparators removes.
                string inputZip = address.GetInputElement("zip").Trim();
                zip = inputZip;
                StripSeparators(ref zip);

                // Nine characters already include the plus4, e.g. "12345-6789" gives key
                // "123456789", so no separate plus4 is appended.
                if (zip.Length == 9)
                {                                        
                    plus4 = string.Empty;
                }
                else if (zip.Length == 5)
                {
                    // A five-character zip takes its plus4 from the separate "plus4" input, which
                    // is then stripped and, if configured, defaulted.
                    plus4 = address.GetInputElement("plus4").Trim();
                    
                    StripSeparators(ref plus4);
                                        
                    FormatPlus4(ref plus4);
                }
                else if (zip.Length > 5 && zip.Length < 9)
                {
                    bool successfulZipExtraction = false;
                    foreach (char sep in ZipSeparators)
                    {
                        if (inputZip.Contains(sep.ToString()))
                        {
                            string[] zipParts = inputZip.Split(sep);

                            // Three or more parts, e.g. "123-45-6", cannot be divided into zip and
                            // plus4.
                            if (zipParts.Length > 2)
                            {
                                throw new Exception("Unable to format zip code for processing - Too many parts / separators.  Unable to determine zip and plus4 parts.");
                            }
                            else if (zipParts[0].Length == 5)
                            {
                                zip = zipParts[0];
                                plus4 = "0000";
                                successfulZipExtraction = true;
                                break;
                            }
                            else
                            {
                                // The first separator found decides; if the part before it is not
                                // five characters, e.g. "1234-567", no further separator is tried.
                                throw new Exception("Unable to format zip code for processing - Zip part does not contain 5 digits.");
                            }
                        }
                    }

                    // Reached when the raw value has no separator at all, e.g. "1234567".
                    if (!successfulZipExtraction)
                    {
                        throw new Exception("Unable to format zip code for processing - Unable to determine Zip and Plus 4 parts");
                    }
                }
                else
                {
                    // An empty zip has length 0 and gets the "less than 5 digits" message.
                    string message = (zip.Length < 5) ?
                        "Zip contains less than 5 digits" : "Zip contains more than 9 digits";

                    throw new Exception(string.Format("Unable to format zip code for processing - {0}", message));
                }
            }

            // On the corrected branch the key can be any length, since neither part is
            // length-checked there.
            record = string.Format("{0}{1}", zip, plus4);


            return record;
        }
        #endregion

        #region public methods


        /// <summary>
        /// Every exception raised in the try block, including the configuration checks, is caught
        /// below and written as the processing message instead of reaching the caller.
        /// </summary>
        public void Lookup(Address address)
        {
            bool successParsed;
            bool addressCorrected;
            string inputZip = string.Empty;

            try
            {
                // Guards the m_tigerLookup use below, which is null when initialisation failed.
                if (!m_isInitialised)
                {
                    throw new Exception(string.Format("TIGER engine not initialized - {0}", m_initialisationMessage));
                }

                // Only the GB_Verified score level counts as a successful parse.
                successParsed = address.ScoreInfo.ScoreLevel == Scorer.ScoreLevels.GB_Verified;

                if (m_tigerConfig.OnlyCodeValidAddress && !successParsed)
                {
                    throw new Exception("Address was not validated, so was not passed to the TIGER engine");
                }
                
                // A passing level of Address selects the corrected output elements for the key;
                // any other level uses the raw input fields.
                addressCorrected = address.ScoreInfo.PassingLevel == Scorer.PassingLevels.Address;


                // inputZip keeps its empty start value if formatting throws, so the catch block
                // then records an empty key.
                inputZip = GetFormattedZip(address, addressCorrected);

                // Only the first returned record is used; any further records are ignored.
                List<TigerRec_t> rec = m_tigerLookup.Lookup(inputZip);

                if (rec.Count > 0)
                {                                        
                    address.OutputElements[AddressField.TIGER_InputZip] = inputZip;
                    address.OutputElements[AddressField.TIGER_Latitude] = rec[0].latitude;
                    address.OutputElements[AddressField.TIGER_Longitude] = rec[0].longitude;
                    address.OutputElements[AddressField.TIGER_Block] = rec[0].block.ToString();
                    address.OutputElements[AddressField.TIGER_CMSA] = rec[0].cmsa.ToString();
                    address.OutputElements[AddressField.TIGER_LatFrom] = rec[0].latFrom.ToString();
                    address.OutputElements[AddressField.TIGER_LatTo] = rec[0].latTo.ToString();
                    address.OutputElements[AddressField.TIGER_LongFrom] = rec[0].lonFrom.ToString();
                    address.OutputElements[AddressField.TIGER_LongTo] = rec[0].lonTo.ToString();
                    address.OutputElements[AddressField.TIGER_Plus4] = rec[0].plus4.ToString();
                    address.OutputElements[AddressField.TIGER_PMSA] = rec[0].pmsa.ToString();
                    address.OutputElements[AddressField.TIGER_Side] = rec[0].side.ToString();
                    address.OutputElements[AddressField.TIGER_Tract] = rec[0].tract.ToString();
                    address.OutputElements[AddressField.TIGER_MatchLevel] = rec[0].level.ToString();
                    address.OutputElements[AddressField.TIGER_ProcessingMessage] = "OK";
                }
                else
                {

                    // Every TIGER field is still written, so a no-match row has the same field set
                    // as a match.
                    address.OutputElements[AddressField.TIGER_InputZip] = inputZip;
                    address.OutputElements[AddressField.TIGER_Latitude] = string.Empty;
                    address.OutputElements[AddressField.TIGER_Longitude] = string.Empty;
                    address.OutputElements[AddressField.TIGER_Block] = string.Empty;
                    address.OutputElements[AddressField.TIGER_CMSA] = string.Empty;
                    address.OutputElements[AddressField.TIGER_LatFrom] = string.Empty;
                    address.OutputElements[AddressField.TIGER_LatTo] = string.Empty;
                    address.OutputElements[AddressField.TIGER_LongFrom] = string.Empty;
                    address.OutputElements[AddressField.TIGER_LongTo] = string.Empty;
                    address.OutputElements[AddressField.TIGER_Plus4] = string.Empty;
                    address.OutputElements[AddressField.TIGER_PMSA] = string.Empty;
                    address.OutputElements[AddressField.TIGER_Side] = string.Empty;
                    address.OutputElements[AddressField.TIGER_Tract] = string.Empty;
                    address.OutputElements[AddressField.TIGER_MatchLevel] = string.Empty;
                    address.OutputElements[AddressField.TIGER_ProcessingMessage] = "No TIGER data found";

                }
            }
            catch (Exception ex)
            {

                // Carriage returns, line feeds and tabs are stripped so the message stays on one
                // line within a single output value.
                address.OutputElements[AddressField.TIGER_InputZip] = inputZip;
                address.OutputElements[AddressField.TIGER_Latitude] = string.Empty;
                address.OutputElements[AddressField.TIGER_Longitude] = string.Empty;
                address.OutputElements[AddressField.TIGER_Block] = string.Empty;
                address.OutputElements[AddressField.TIGER_CMSA] = string.Empty;
                address.OutputElements[AddressField.TIGER_LatFrom] = string.Empty;
                address.OutputElements[AddressField.TIGER_LatTo] = string.Empty;
                address.OutputElements[AddressField.TIGER_LongFrom] = string.Empty;
                address.OutputElements[AddressField.TIGER_LongTo] = string.Empty;
                address.OutputElements[AddressField.TIGER_Plus4] = string.Empty;
                address.OutputElements[AddressField.TIGER_PMSA] = string.Empty;
                address.OutputElements[AddressField.TIGER_Side] = string.Empty;
                address.OutputElements[AddressField.TIGER_Tract] = string.Empty;
                address.OutputElements[AddressField.TIGER_MatchLevel] = string.Empty;
                address.OutputElements[AddressField.TIGER_ProcessingMessage] = ex.Message.Replace("\r","").Replace("\n","").Replace("\t","");
            }

        }
        #endregion
              
        #region private methods

        /// <summary>
        /// Any exception here, including from the file check or the TigerLookup constructor, is
        /// turned into the failure state instead of being thrown.
        /// </summary>
        void Initialise(string acmDataPath, TIGERDataConfiguration tigerConfig)
        {
            try
            {
                m_tigerConfig = tigerConfig;                

                if (!AreTigerFilesInstalled(acmDataPath))
                {
                    throw new Exception("One or more of the required TIGER files were not detected in the ACMDATA directory");
                }

                // TigerLookup is given the path with a trailing backslash, e.g. "C:\data" becomes
                // "C:\data\"; the file check before it uses Path.Combine, so it works either way.
                string acmDataPathInternal =
                    (acmDataPath.EndsWith(@"\")) ? acmDataPath : acmDataPath + @"\";
                    

                m_tigerLookup = new TigerLookup(acmDataPathInternal);
                
                m_isInitialised = true;
                m_initialisationMessage = "Initialized";
            }
            catch (Exception ex)
            {
                m_isInitialised = false;
                m_initialisationMessage = ex.Message;
            }
        }

        /// <summary>
        /// Tests every listed file without stopping early and returns false if any one is absent.
        /// </summary>
        bool AreTigerFilesInstalled(string acmDataPath)
        {
            bool retVal = true;


            foreach (string filename in m_tigerFiles)
            {
                if (!File.Exists(System.IO.Path.Combine(acmDataPath, filename)))
                {
                    retVal = false;
                }
            }

            return retVal; 
        }
        #endregion
	}
}
