using System.Collections.Generic;

namespace GameDataEditor
{
	/// <summary>
	/// One row of the "Diamond" table (diamond pack in the store), read from the data file.
	/// </summary>
	public class GDEDiamondData : IGDEData
	{
		public int Id;
		public string PurchaseId = string.Empty;
		public int Diamond;
		public float Price;
		public int Unlimited;

		public GDEDiamondData()
		{
		}

		public void LoadFromDict(string dataKey, Dictionary<string, object> dict)
		{
			dict.TryGetInt("Id", out Id);
			dict.TryGetString("PurchaseId", out PurchaseId);
			dict.TryGetInt("Diamond", out Diamond);
			dict.TryGetFloat("Price", out Price);
			dict.TryGetInt("Unlimited", out Unlimited);
		}
	}
}
