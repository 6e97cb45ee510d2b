using System;
using addressing.APIConfiguration;

namespace addressing.Server
{
	/// <summary>
	/// Serves single addresses to the host program.
	/// </summary>
	public class Server : IDisposable
	{
		private const string ISSUE = "Server is added by \"addressing 8/8\".";

		public Server(Configuration cfg, Statistics stats, int? parentID)
		{
			throw new NotImplementedException(ISSUE);
		}

		public void Run() { throw new NotImplementedException(ISSUE); }
		public void Dispose() { }
	}
}
