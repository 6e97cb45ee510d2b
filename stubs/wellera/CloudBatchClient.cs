// Stand-in for the international engine's cloud batch service, in process: it checks the key, user and password
// (empty ones are refused), takes a tab-separated input file as a job, runs each record through the engine
// stand-in (welleraPINVOKE, with the reference data named by the registry key "addressIT International") and
// gives the results as a tab-separated output file. Input columns: RecordID, Organization, Address1..Address8,
// Locality, AdministrativeArea, PostalCode, Country. Output columns: RecordID, Status, AccuracyCode, ErrorMessage,
// then the result fields (OutputFields).
namespace com.wellera {
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;

public class CloudBatchClient {
  public static readonly string[] InputFields = { "RecordID", "Organization", "Address1", "Address2", "Address3", "Address4", "Address5", "Address6", "Address7", "Address8", "Locality", "AdministrativeArea", "PostalCode", "Country" };
  public static readonly string[] OutputFields = { "Address1", "Address2", "Premise", "Thoroughfare", "Locality", "AdministrativeArea", "PostalCode", "CountryName", "ISO3166-2", "ISO3166-3", "ISO3166-N", "Latitude", "Longitude" };

  private static readonly Dictionary<string, List<string>> s_jobs = new Dictionary<string, List<string>>();
  private static int s_nextJob = 1;

  private readonly string m_key, m_user, m_password;

  public CloudBatchClient(string key, string user, string password) {
    m_key = key;
    m_user = user;
    m_password = password;
  }

  /// <summary>
  /// Runs the input file as a job and returns its id; refuses empty credentials.
  /// </summary>
  public string SubmitJob(string jobName, string expiration, string inputFile) {
    if (string.IsNullOrEmpty(m_key) || string.IsNullOrEmpty(m_user) || string.IsNullOrEmpty(m_password))
      throw new UnauthorizedAccessException("The cloud service refused the credentials.");

    string keyName = IntPtr.Size == 8 ? @"SOFTWARE\Wow6432Node\addressIT International" : @"SOFTWARE\addressIT International";
    RegistryKey dataKey = Registry.LocalMachine.OpenSubKey(keyName);
    var output = new List<string> { "RecordID\tStatus\tAccuracyCode\tErrorMessage\t" + string.Join("\t", OutputFields) };
    HandleRef server = new HandleRef(null, welleraPINVOKE.solbelixServer_create());
    HandleRef options = new HandleRef(null, welleraPINVOKE.solbelixProcessOptions_create());
    HandleRef processes = new HandleRef(null, welleraPINVOKE.solbelixProcessList_create());
    HandleRef input = new HandleRef(null, welleraPINVOKE.solbelixInputRecord_create());
    HandleRef result = new HandleRef(null, welleraPINVOKE.solbelixProcessResult_create());
    try {
      welleraPINVOKE.solbelixServer_init(server, dataKey == null ? "" : dataKey.GetValue("").ToString());
      welleraPINVOKE.solbelixServer_open(server);
      welleraPINVOKE.solbelixProcessList_add(processes, "Verify", options);
      welleraPINVOKE.solbelixProcessList_add(processes, "Geocode", options);
      string[] lines = File.ReadAllLines(inputFile, Encoding.UTF8);
      for (int l = 1; l < lines.Length; l++) {
        string[] values = lines[l].Split('\t');
        welleraPINVOKE.solbelixInputRecord_clear(input);
        for (int i = 1; i < InputFields.Length && i < values.Length; i++)
          welleraPINVOKE.solbelixInputRecord_set(input, InputFields[i], new string(Encoding.GetEncoding(1252).GetChars(Encoding.UTF8.GetBytes(values[i]))));
        var status = (processStatus)welleraPINVOKE.solbelixServer_process(server, input, processes, result);
        var row = new StringBuilder(values[0]).Append('\t').Append(status).Append('\t')
          .Append(welleraPINVOKE.solbelixProcessResult_getAccuracyCode(result)).Append('\t')
          .Append(status == processStatus.STATUS_ERROR ? welleraPINVOKE.solbelixProcessResult_getLastError(result) : "");
        foreach (string field in OutputFields) {
          string value = status == processStatus.STATUS_ERROR ? "" : welleraPINVOKE.solbelixProcessResult_getField__SWIG_1(result, 0, field);
          row.Append('\t').Append(Encoding.UTF8.GetString(Encoding.GetEncoding(1252).GetBytes(value)));
        }
        output.Add(row.ToString());
      }
    } finally {
      welleraPINVOKE.solbelixProcessResult_destroy(result);
      welleraPINVOKE.solbelixInputRecord_destroy(input);
      welleraPINVOKE.solbelixProcessList_destroy(processes);
      welleraPINVOKE.solbelixProcessOptions_destroy(options);
      welleraPINVOKE.solbelixServer_destroy(server);
    }
    lock (s_jobs) {
      string id = jobName + "-" + s_nextJob++;
      s_jobs[id] = output;
      return id;
    }
  }

  /// <summary>
  /// "Complete" for a job that has run, "Unknown" otherwise.
  /// </summary>
  public string GetStatus(string jobId) {
    lock (s_jobs)
      return s_jobs.ContainsKey(jobId) ? "Complete" : "Unknown";
  }

  public void DownloadResults(string jobId, string outputFile) {
    lock (s_jobs)
      File.WriteAllLines(outputFile, s_jobs[jobId], Encoding.UTF8);
  }
}

} // namespace com.wellera
