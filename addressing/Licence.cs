using System.Collections.Generic;
using addressing.Core;

namespace addressing
{
	/// <summary>
	/// The addressing regions the licence grants.
	/// </summary>
	public class Licence
	{
		public bool UKAddr { get; set; }
		public bool USAddr { get; set; }
		public bool IntAddr { get; set; }
		public bool NCOA { get; set; }

		/// <summary>
		/// The licensed addressing regions: "UK", "US", "INT".
		/// </summary>
		public List<string> ListRegions()
		{
			List<string> regions = new List<string>();
			if (UKAddr)
				regions.Add(APIConverter.APIToString(API.UK));
			if (USAddr)
				regions.Add(APIConverter.APIToString(API.US));
			if (IntAddr)
				regions.Add(APIConverter.APIToString(API.International));
			return regions;
		}
	}
}
