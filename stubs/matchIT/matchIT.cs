// Stand-in for the COM engine that Program.CheckLicence asks for the licence. The engine is not installed here, so
// creating it fails, as it does on a machine without it: every licence check ends in a refusal. Only the members
// Program.cs calls.
using System.Runtime.InteropServices;

namespace matchIT
{
	public enum Country
	{
		coUnitedKingdom
	}

	public interface NamesAndWords
	{
		void Initialize(string dataPath, Country country);
	}

	public interface Engine
	{
		void Initialize(NamesAndWords names);

		object Extensions { get; }

		string LastError { get; }
	}

	public interface IEngineEx
	{
		string GetInfo(int info, int function);
	}

	public class NamesAndWordsClass : NamesAndWords
	{
		public NamesAndWordsClass()
		{
			throw new COMException("The licence engine is not installed on this machine.");
		}

		public void Initialize(string dataPath, Country country)
		{
		}
	}

	public class EngineClass : Engine
	{
		public EngineClass()
		{
			throw new COMException("The licence engine is not installed on this machine.");
		}

		public void Initialize(NamesAndWords names)
		{
		}

		public object Extensions
		{
			get { return null; }
		}

		public string LastError
		{
			get { return null; }
		}
	}
}
