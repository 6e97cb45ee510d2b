// Stand-in for the UK engine's client (Capscan.ClientApi). Only the members MatchcodeAPI calls.
using System;

namespace CapClAsm
{
}

namespace Capscan
{
	public static class ClientApi
	{
		private const string ISSUE = "The UK engine stand-in is added by \"addressing 3/8\".";

		public static int Startup(string configIniPath, int flags) { throw new NotImplementedException(ISSUE); }
		public static int Connect(string pool, string application) { throw new NotImplementedException(ISSUE); }
		public static string[] PoolInfo(int connectHandle, string pool, int timeout) { throw new NotImplementedException(ISSUE); }
		public static int GetErrorNumber() { throw new NotImplementedException(ISSUE); }
		public static string GetErrorString(int errorNumber) { throw new NotImplementedException(ISSUE); }
		public static int SetParam(int connectHandle, string name, string value) { throw new NotImplementedException(ISSUE); }
		public static string[] Search(int connectHandle, int searchType, string[] fields, string[] whereNames, string[] whereValues, int timeout) { throw new NotImplementedException(ISSUE); }
	}
}
