// Stand-in for the international engine's native library, behind the com.wellera wrapper classes (compiled into
// addressing.exe with them). Handles are GCHandles of managed objects. The reference data is a tab-separated file
// per country, <ISO3>.txt in the folder given to init, with a header line: Premise, Thoroughfare, Locality,
// AdministrativeArea, PostalCode, Latitude, Longitude. Strings cross in the wrappers' form: UTF-8 bytes read as
// Windows-1252 characters.
namespace com.wellera {
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Runs address verification in process behind handle-based calls: each create wraps a new managed
/// object in a GCHandle and returns its pointer, later calls cast the HandleRef's target back, and
/// destroy frees it, skipping a zero handle. Init only stores a folder that exists and open needs
/// that stored path, so process returns STATUS_ERROR until both have run. Process resets the
/// result, finds the country by code or name, loads that country's reference file once per server
/// under a lock, keeps the best-scoring reference record and writes one result record plus a
/// "V&lt;level&gt;-&lt;score&gt;" accuracy code.
/// </summary>
internal static class welleraPINVOKE {
  private static readonly Encoding s_1252 = Encoding.GetEncoding(1252);

  // Country: ISO3, ISO2, numeric code, name, and the other names it is known by.
  private static readonly string[][] s_countries = {
    new[] { "GBR", "GB", "826", "United Kingdom", "UK", "UNITED KINGDOM", "GREAT BRITAIN" },
    new[] { "USA", "US", "840", "United States", "UNITED STATES", "UNITED STATES OF AMERICA" },
    new[] { "CAN", "CA", "124", "Canada", "CANADA" },
    new[] { "FRA", "FR", "250", "France", "FRANCE" },
    new[] { "DEU", "DE", "276", "Germany", "GERMANY", "DEUTSCHLAND" },
  };

  private class Server {
    public string DataPath;
    public bool Open;
    public string LastError = "";
    public readonly Dictionary<string, List<Dictionary<string, string>>> Reference = new Dictionary<string, List<Dictionary<string, string>>>();
  }

  private class Result {
    public string LastError = "";
    public string AccuracyCode = "";
    public readonly List<List<KeyValuePair<string, string>>> Records = new List<List<KeyValuePair<string, string>>>();
  }

  private static IntPtr Alloc(object value) { return GCHandle.ToIntPtr(GCHandle.Alloc(value)); }
  private static T Get<T>(HandleRef handle) { return (T)GCHandle.FromIntPtr(handle.Handle).Target; }
  private static void Free(HandleRef handle) { if (handle.Handle != IntPtr.Zero) GCHandle.FromIntPtr(handle.Handle).Free(); }
  private static string Decode(string value) { return value == null ? "" : Encoding.UTF8.GetString(s_1252.GetBytes(value)); }
  private static string Encode(string value) { return new string(s_1252.GetChars(Encoding.UTF8.GetBytes(value ?? ""))); }

  public static IntPtr solbelixInputRecord_create() { return Alloc(new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)); }
  public static void solbelixInputRecord_destroy(HandleRef handle) { Free(handle); }
  public static string solbelixInputRecord_get(HandleRef handle, string name) { throw new NotSupportedException(); }
  public static void solbelixInputRecord_set(HandleRef handle, string name, string value) { Get<Dictionary<string, string>>(handle)[name] = value; }
  public static void solbelixInputRecord_clear(HandleRef handle) { Get<Dictionary<string, string>>(handle).Clear(); }

  public static IntPtr solbelixProcessOptions_create() { return Alloc(new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)); }
  public static void solbelixProcessOptions_destroy(HandleRef handle) { Free(handle); }
  public static string solbelixProcessOptions_get(HandleRef handle, string name) { throw new NotSupportedException(); }
  public static void solbelixProcessOptions_set(HandleRef handle, string name, string value) { Get<Dictionary<string, string>>(handle)[name] = value; }

  public static IntPtr solbelixProcessList_create() { return Alloc(new List<KeyValuePair<string, Dictionary<string, string>>>()); }
  public static void solbelixProcessList_destroy(HandleRef handle) { Free(handle); }
  public static void solbelixProcessList_add(HandleRef handle, string processName, HandleRef options) {
    Get<List<KeyValuePair<string, Dictionary<string, string>>>>(handle).Add(new KeyValuePair<string, Dictionary<string, string>>(processName, Get<Dictionary<string, string>>(options)));
  }

  public static IntPtr solbelixProcessResult_create() { return Alloc(new Result()); }
  public static void solbelixProcessResult_destroy(HandleRef handle) { Free(handle); }
  public static int solbelixProcessResult_getStatus(HandleRef handle) { throw new NotSupportedException(); }
  public static string solbelixProcessResult_getLastError(HandleRef handle) { return Get<Result>(handle).LastError; }
  public static uint solbelixProcessResult_getCount(HandleRef handle) { return (uint)Get<Result>(handle).Records.Count; }
  public static uint solbelixProcessResult_getFieldCount(HandleRef handle, uint record) { throw new NotSupportedException(); }
  public static string solbelixProcessResult_getFieldName(HandleRef handle, uint record, uint field) { throw new NotSupportedException(); }
  public static string solbelixProcessResult_getField__SWIG_0(HandleRef handle, uint record, uint field) { throw new NotSupportedException(); }
  public static string solbelixProcessResult_getField__SWIG_1(HandleRef handle, uint record, string field) { return Encode(Field(Get<Result>(handle), record, field)); }
  public static int solbelixProcessResult_getFieldStatus(HandleRef handle, uint record, string field) { throw new NotSupportedException(); }
  public static int solbelixProcessResult_getFieldConfidence(HandleRef handle, uint record, string field) { throw new NotSupportedException(); }
  public static string solbelixProcessResult_getFieldInfo(HandleRef handle, uint record, string field) { throw new NotSupportedException(); }
  public static float solbelixProcessResult_getFieldMatchscore(HandleRef handle, uint record, string field) { throw new NotSupportedException(); }
  public static IntPtr solbelixProcessResult_getMatchInfo(HandleRef handle, uint record) { throw new NotSupportedException(); }
  public static string solbelixProcessResult_getAccuracyCode(HandleRef handle) { return Get<Result>(handle).AccuracyCode; }

  public static IntPtr solbelixServer_create() { return Alloc(new Server()); }
  public static void solbelixServer_destroy(HandleRef handle) { Free(handle); }
  public static string solbelixServer_getLastError(HandleRef handle) { return Get<Server>(handle).LastError; }
  public static void solbelixServer_close(HandleRef handle) { Get<Server>(handle).Open = false; }
  public static void solbelixServer_shutdown(HandleRef handle) { Get<Server>(handle).Reference.Clear(); }
  public static int solbelixServer_init(HandleRef handle, string dataPath) {
    Server server = Get<Server>(handle);
    if (!Directory.Exists(dataPath)) {
      server.LastError = "Reference data folder not found: " + dataPath;
      return (int)processStatus.STATUS_ERROR;
    }
    server.DataPath = dataPath;
    return (int)processStatus.STATUS_OK;
  }
  public static int solbelixServer_open(HandleRef handle) {
    Server server = Get<Server>(handle);
    server.Open = server.DataPath != null;
    if (!server.Open)
      server.LastError = "The engine is not initialised.";
    return (int)(server.Open ? processStatus.STATUS_OK : processStatus.STATUS_ERROR);
  }

  private static string Field(Result result, uint record, string name) {
    if (record >= result.Records.Count)
      return "";
    foreach (var field in result.Records[(int)record])
      if (string.Equals(field.Key, name, StringComparison.OrdinalIgnoreCase))
        return field.Value;
    return "";
  }

  /// <summary>
  /// Runs the processes of the list on the record: Verify matches the address against the
  /// country's reference data and formats it, Geocode gives its latitude and longitude. The
  /// accuracy code is "V" + the verification level (4 premise, 3 thoroughfare, 2 locality, 0 none)
  /// + "-" + the match score.
  /// </summary>
  public static int solbelixServer_process(HandleRef handle, HandleRef inputHandle, HandleRef processListHandle, HandleRef resultHandle) {
    Server server = Get<Server>(handle);
    var input = Get<Dictionary<string, string>>(inputHandle);
    var processes = Get<List<KeyValuePair<string, Dictionary<string, string>>>>(processListHandle);
    Result result = Get<Result>(resultHandle);
    result.Records.Clear();
    result.AccuracyCode = "";
    result.LastError = "";
    if (!server.Open) {
      result.LastError = "No session is open.";
      return (int)processStatus.STATUS_ERROR;
    }

    string countryInput = Decode(Value(input, "Country")).Trim().ToUpper();
    string[] country = s_countries.FirstOrDefault(c => c.Take(3).Contains(countryInput) || c.Skip(3).Any(n => n.ToUpper() == countryInput));
    string referenceFile = country == null ? null : Path.Combine(server.DataPath, country[0] + ".txt");
    if (country == null || !File.Exists(referenceFile)) {
      result.LastError = country == null ? "Unknown country: " + countryInput : "No reference data for " + country[3];
      return (int)processStatus.STATUS_ERROR;
    }
    List<Dictionary<string, string>> reference;
    lock (server.Reference) {
      if (!server.Reference.TryGetValue(country[0], out reference))
        server.Reference[country[0]] = reference = Load(referenceFile);
    }

    var options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    foreach (var process in processes)
      foreach (var option in process.Value)
        options[option.Key] = Decode(option.Value);

    // The premise number before or after the street, as the country writes it.
    string line = Decode(Value(input, "Address1")).Trim();
    Match premise = Regex.Match(line, @"^([0-9]+[A-Za-z]?),?\s+(.+)$");
    if (!premise.Success)
      premise = Regex.Match(line, @"^(?<2>.+?),?\s+(?<1>[0-9]+[A-Za-z]?)$");
    string number = premise.Success ? premise.Groups[1].Value : "";
    string street = premise.Success ? premise.Groups[2].Value : line;
    string locality = Decode(Value(input, "Locality")).Trim();
    string postcode = Decode(Value(input, "PostalCode")).Trim();

    Dictionary<string, string> best = null;
    int level = 0, score = 0;
    foreach (var record in reference) {
      int similarity = Similarity(record["Thoroughfare"], street);
      bool premiseFound = similarity > 0 && Same(record["Premise"], number);
      int recordLevel = premiseFound ? 4 : similarity > 0 ? 3 : Same(record["Locality"], locality) ? 2 : 0;
      int recordScore = recordLevel == 0 ? 0 : similarity == 100 || recordLevel == 2 ? 100 : 90;
      if (recordLevel >= 3 && !Same(record["PostalCode"], postcode))
        recordScore -= 5;
      if (recordLevel > level || (recordLevel == level && recordScore > score)) {
        best = record;
        level = recordLevel;
        score = recordScore;
      }
    }
    int minimum;
    if (best != null && int.TryParse(Value(options, "MinimumMatchscore"), out minimum) && score < minimum) {
      best = null;
      level = score = 0;
    }

    var fields = new List<KeyValuePair<string, string>>();
    Func<string, string> casing = Casing(Value(options, "OutputCasing"));
    Action<string, string> add = (name, value) => fields.Add(new KeyValuePair<string, string>(name, casing(value)));
    bool verify = processes.Exists(p => p.Key == "Verify");
    if (verify && best != null) {
      string premiseOut = level >= 4 ? best["Premise"] : "";
      string thoroughfare = level >= 3 ? best["Thoroughfare"] : "";
      string address1 = country[0] == "DEU" ? (thoroughfare + " " + premiseOut).Trim() : (premiseOut + " " + thoroughfare).Trim();
      add("Address1", address1);
      add("Address2", (best["PostalCode"] + " " + best["Locality"]).Trim());
      add("Premise", premiseOut);
      add("Thoroughfare", thoroughfare);
      add("Locality", best["Locality"]);
      add("AdministrativeArea", best["AdministrativeArea"]);
      add("PostalCode", best["PostalCode"]);
    }
    if (verify) {
      fields.Add(new KeyValuePair<string, string>("CountryName", country[3]));
      fields.Add(new KeyValuePair<string, string>("ISO3166-2", country[1]));
      fields.Add(new KeyValuePair<string, string>("ISO3166-3", country[0]));
      fields.Add(new KeyValuePair<string, string>("ISO3166-N", country[2]));
    }
    if (processes.Exists(p => p.Key == "Geocode") && best != null && level >= 3) {
      fields.Add(new KeyValuePair<string, string>("Latitude", best["Latitude"]));
      fields.Add(new KeyValuePair<string, string>("Longitude", best["Longitude"]));
    }

    result.Records.Add(fields);
    result.AccuracyCode = string.Format("V{0}-{1}", level, score);
    return (int)(best == null ? processStatus.STATUS_NOT_FOUND : processStatus.STATUS_OK);
  }

  private static List<Dictionary<string, string>> Load(string file) {
    var records = new List<Dictionary<string, string>>();
    string[] lines = File.ReadAllLines(file, Encoding.UTF8);
    string[] header = lines[0].Split('\t');
    foreach (string line in lines.Skip(1).Where(l => l.Trim() != "")) {
      string[] values = line.Split('\t');
      var record = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
      for (int i = 0; i < header.Length; i++)
        record[header[i]] = i < values.Length ? values[i].Trim() : "";
      records.Add(record);
    }
    return records;
  }

  private static Func<string, string> Casing(string casing) {
    switch (casing.ToUpper()) {
      case "UPPER": return v => v.ToUpper();
      case "LOWER": return v => v.ToLower();
      default: return v => v;
    }
  }

  // 100 for the same street, 90 for one a few letters off, 0 otherwise.
  private static int Similarity(string reference, string input) {
    string a = reference.ToUpper(), b = input.ToUpper();
    if (a == "" || b == "")
      return 0;
    if (a == b)
      return 100;
    int[,] d = new int[a.Length + 1, b.Length + 1];
    for (int i = 0; i <= a.Length; i++) d[i, 0] = i;
    for (int j = 0; j <= b.Length; j++) d[0, j] = j;
    for (int i = 1; i <= a.Length; i++)
      for (int j = 1; j <= b.Length; j++)
        d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + (a[i - 1] == b[j - 1] ? 0 : 1));
    return d[a.Length, b.Length] <= Math.Max(1, a.Length / 5) ? 90 : 0;
  }

  private static bool Same(string a, string b) {
    return a != "" && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
  }

  private static string Value(Dictionary<string, string> values, string name) {
    string value;
    return values.TryGetValue(name, out value) ? value : "";
  }
}

} // namespace com.wellera
