// Stand-in for the UK engine's client (Capscan.ClientApi): the members MatchcodeAPI calls. A pool is a
// tab-separated reference file <pool>.txt in the folder of the configuration file given to Startup (the UK data
// folder); Search matches the input against it with CapClAsm.ReferenceData and answers each requested field.
using System;
using System.Collections.Generic;
using System.IO;
using CapClAsm;

namespace Capscan
{
	public static class ClientApi
	{
		private static readonly object s_lock = new object();
		private static readonly Dictionary<int, ReferenceData> s_connections = new Dictionary<int, ReferenceData>();
		private static string s_dataFolder;
		private static int s_nextHandle = 1;

		[ThreadStatic]
		private static int t_errorNumber;
		[ThreadStatic]
		private static string t_errorText;

		private static void SetError(int number, string text)
		{
			t_errorNumber = number;
			t_errorText = text;
		}

		/// <summary>
		/// 1 when the configuration file exists, 0 otherwise.
		/// </summary>
		public static int Startup(string configIniPath, int flags)
		{
			if (!File.Exists(configIniPath))
			{
				SetError(1, "Configuration file not found: " + configIniPath);
				return 0;
			}
			lock (s_lock)
				s_dataFolder = Path.GetDirectoryName(Path.GetFullPath(configIniPath));
			return 1;
		}

		/// <summary>
		/// A connection handle to the pool's reference data, or 0.
		/// </summary>
		public static int Connect(string pool, string application)
		{
			lock (s_lock)
			{
				string file = s_dataFolder == null ? null : Path.Combine(s_dataFolder, pool + ".txt");
				if (file == null || !File.Exists(file))
				{
					SetError(2, "Pool not available: " + pool);
					return 0;
				}
				int handle = s_nextHandle++;
				s_connections[handle] = ReferenceData.Load(file);
				return handle;
			}
		}

		/// <summary>
		/// Name/value pairs: POOL, RECORDS, and NAMES ("1" when the reference data holds residents).
		/// </summary>
		public static string[] PoolInfo(int connectHandle, string pool, int timeout)
		{
			ReferenceData data = Get(connectHandle);
			if (data == null)
				return new string[0];
			return new[] { "POOL", pool, "RECORDS", data.Count.ToString(), "NAMES", data.HasNames ? "1" : "0" };
		}

		public static int GetErrorNumber()
		{
			return t_errorNumber;
		}

		public static string GetErrorString(int errorNumber)
		{
			return errorNumber == t_errorNumber ? t_errorText : "";
		}

		public static int SetParam(int connectHandle, string name, string value)
		{
			ReferenceData data = Get(connectHandle);
			if (data == null)
				return 0;
			data.SetParam(name, value);
			return 1;
		}

		/// <summary>
		/// One answer per requested field, or no answers when the connection is unknown.
		/// </summary>
		public static string[] Search(int connectHandle, int searchType, string[] fields, string[] whereNames, string[] whereValues, int timeout)
		{
			ReferenceData data = Get(connectHandle);
			if (data == null)
				return new string[0];
			return data.Search(fields, whereNames, whereValues);
		}

		/// <summary>
		/// Releases the connection's reference data; 1 when the handle was connected, 0 otherwise.
		/// </summary>
		public static int Disconnect(int connectHandle)
		{
			lock (s_lock)
				return s_connections.Remove(connectHandle) ? 1 : 0;
		}

		private static ReferenceData Get(int connectHandle)
		{
			lock (s_lock)
			{
				ReferenceData data;
				if (s_connections.TryGetValue(connectHandle, out data))
					return data;
			}
			SetError(3, "Invalid connection handle.");
			return null;
		}
	}
}
