using System;
using System.Security.Cryptography;
using System.Text;

namespace addressing
{
	public static class Utils
	{
		/// <summary>
		/// A connection string stored encrypted with DPAPI for the machine, as base64 text.
		/// </summary>
		public static string DecryptConnectionString(string encrypted)
		{
			byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(encrypted), null, DataProtectionScope.LocalMachine);
			return Encoding.UTF8.GetString(data);
		}
	}
}
