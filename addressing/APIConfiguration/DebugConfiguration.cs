using System.Collections.Generic;

namespace addressing.APIConfiguration
{
	/// <summary>
	/// Test hooks: the ids of fatalrecord.txt, and ids to break at.
	/// </summary>
	public class DebugConfiguration
	{
		private readonly List<string> m_fatalIDs = new List<string>();
		public List<string> FatalIDs
		{
			get { return m_fatalIDs; }
		}

		private readonly List<string> m_breakIDs = new List<string>();
		public List<string> BreakIDs
		{
			get { return m_breakIDs; }
		}
	}
}
