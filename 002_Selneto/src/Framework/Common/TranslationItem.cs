/*
 * Holds one translatable text entry: a Key and three strings Ctx, R and T. The constructor sets
 * Ctx, R and T to empty while Key stays null. Both ToString and the implicit string conversion
 * return T, so an item can be used directly as its translated text.
 */
using System.Resources;

using System.Xml.Serialization;



namespace Selneto.Framework.Common
	{
	/// <summary>
	/// A translatable text item with key, context and translation.
	/// </summary>
	public class TranslationItem
		{
		private string _Key;
		private string _Ctx;
		private string _R;
		private string _T;



		public string Key
			{
			get { return _Key; }
			set { _Key = value; }
			}

		public string Ctx
			{
			get { return _Ctx; }
			set { _Ctx = value; }
			}

		public string R
			{
			get { return _R; }
			set { _R = value; }
			}

		public string T
			{
			get { return _T; }
			set { _T = value; }
			}

		public TranslationItem()
			{
			Ctx = "";
			R = "";
			T = "";
			}
		public override string ToString()
			{
			return T;
			}

		public static implicit operator string(TranslationItem TI)
			{
			return TI.T;
			}
		}
	}
