/*
 * Holds an integer ID plus three caption strings, and turns the captions into one comma-separated
 * display string, which is also what the item becomes when it is used as a string.
 */
namespace Selneto.Framework.Common
	{
	/// <summary>
	/// Item with an ID and up to three captions.
	/// </summary>
	public class JSCollectionItem
		{
		public int PID;
		public string PCaption01;
		public string PCaption02;
		public string PCaption03;
		public JSCollectionItem(int sID, string sCaption01, string sCaption02, string sCaption03 )
			{
			PID = sID;
			PCaption01 = sCaption01;
			PCaption02 = sCaption02;
			PCaption03 = sCaption03;
			}

		/// <summary>
		/// Builds the text in the order 01, 02, 03. Empty captions are skipped, and ", " goes only
		/// between captions that are present. For example, captions "A", "" and "C" give "A, C",
		/// and captions "", "" and "C" give "C".
		/// </summary>
		public override string ToString()
			{
			string Complete = "";
			if (PCaption01 != "")
				Complete = PCaption01;
			if (PCaption02 != "")
				{
				if (Complete != "")
					Complete += ", " + PCaption02;
				else
					Complete = PCaption02;
				}
			if (PCaption03 != "")
				{
				if (Complete != "")
					Complete += ", " + PCaption03;
				else
					Complete = PCaption03;
				}

			return Complete;
			}

		public static implicit operator string(JSCollectionItem sJSCollectionItem)
			{
			return sJSCollectionItem.ToString();
			}
		}
	}
