/*
 * Serializable store panel rows of cost, note count and SKU id; the iOS variant adds a price
 * string.
 */
using UnityEngine;

namespace AddaNotesStoreUtils{
	[System.Serializable]
	public struct AddaNotesPanelConfig
	{
		public int _Cost;
		public int _Notes;
		public string _skuID;
	}

	[System.Serializable]
	public struct IOSAddaNotesPanelConfig
	{
		public int _Cost;
		public int _Notes;
		public string _skuID;
		public string _Price;
	}
}
