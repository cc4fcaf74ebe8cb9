/*
 * Loads a tab-separated country table from a resource embedded in the executing assembly into a
 * list of CountryInfo records. It then looks up entries by two- or three-letter code, or by the
 * current culture's region. Lookups find nothing until ReadCountryInfos has filled the list,
 * either through the constructor with a non-empty path or by a direct call. Each lookup scans the
 * list in order, compares codes case-insensitively and returns the first match. Errors are
 * swallowed, so callers get null, EContinent.Undefined or "" instead of an exception.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Globalization;

namespace Selneto.Framework.Common
	{
	public class CountryInfo
		{
		public JSGItems.EContinent Continent;

		public string TwoLetterCountryCodeISO3166 = "";
		public string ThreeLetterCountryCodeISO3166 = "";


		public string NumericIsoCountryCode = "";
		public string CountryNameInEnglish = "";


		public CountryInfo(string sTwoLetterCountryCodeISO3166, string sThreeLetterCountryCodeISO3166, string sNumericIsoCountryCode, string sCountryNameInEnglish, JSGItems.EContinent sContinent)
			{
			TwoLetterCountryCodeISO3166 = sTwoLetterCountryCodeISO3166;
			ThreeLetterCountryCodeISO3166 = sThreeLetterCountryCodeISO3166;
			NumericIsoCountryCode = sNumericIsoCountryCode;
			CountryNameInEnglish = sCountryNameInEnglish;
			Continent = sContinent;
			}
		}


	/// <summary>
	/// Class to read country info from resource
	/// </summary>
	public class CountryInfos
		{
		/// <summary>
		/// Holds only CountryInfo objects. ReadCountryInfos fills it and every instance lookup
		/// reads it.
		/// </summary>
		ArrayList _CountryInfos = new ArrayList();

		/// <summary>
		/// An empty path skips loading, which leaves the list empty until ReadCountryInfos is
		/// called.
		/// </summary>
		public CountryInfos(string sPathToEmbeddedCountryInfosResource, bool sFirstRowAreHeaders)
			{
			if (!sPathToEmbeddedCountryInfosResource.Equals(""))
				ReadCountryInfos(sPathToEmbeddedCountryInfosResource, sFirstRowAreHeaders);
			}

		public void ReadCountryInfos(string sPathToEmbeddedCountryInfosResource, bool sFirstRowAreHeaders)
			{
			// The list is cleared first, so a second call replaces the entries rather than
			// appending to them. Any exception, such as a short row or an unknown continent name,
			// is swallowed, and rows added before the failure stay in the list.
			try
				{
				// clear
				_CountryInfos.Clear();

				// read countryinfos (table symbols follow ISO)
				Stream countryinfofile = Assembly.GetExecutingAssembly().GetManifestResourceStream(sPathToEmbeddedCountryInfosResource);
				// If the resource name does not match, the stream is null and the list simply
				// stays empty.
				if (countryinfofile != null)
					{
					using (CsvFileReader csvReader = new CsvFileReader(countryinfofile, '\t'))
						{

						bool FirstLine = true;
						CsvRow row = new CsvRow();
						while (csvReader.ReadRow(row))
							{
							// When sFirstRowAreHeaders is true, only the first row is skipped, by
							// clearing FirstLine. Otherwise every row is parsed.
							if (!FirstLine || !sFirstRowAreHeaders)
								{
								// Column mapping: 0 is the two-letter code, 1 the three-letter
								// code, 2 the numeric code, 4 the English name and 8 the
								// continent. Columns 3 and 5 to 7 are ignored. The continent text
								// is upper-cased and then parsed by name, so it must match an
								// EContinent member name exactly after upper-casing.
								CountryInfo CI = new CountryInfo(row[0], row[1], row[2], row[4], (JSGItems.EContinent)Enum.Parse(typeof(JSGItems.EContinent), row[8].ToUpperInvariant()));
								_CountryInfos.Add(CI);
								}

							else
								FirstLine = false;
							}
						}
					}
				}
			catch
				{ }
			}





		/// <summary>
		/// Uses the region built from the current culture's LCID. If that region's code is empty,
		/// it returns the culture's two-letter language code instead, which is a language and not a
		/// country. It returns "" if building the RegionInfo throws.
		/// </summary>
		public static string GetTwoLetterIsoCountryCodeByCurrentWindowsLocale()
			{
			try
				{
				System.Globalization.RegionInfo RI = new System.Globalization.RegionInfo(System.Globalization.CultureInfo.CurrentCulture.LCID);
				if (RI != null && !RI.TwoLetterISORegionName.Equals(""))
					return RI.TwoLetterISORegionName;
				else
					return CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
				}
			catch
				{ }
			return "";
			}

		/// <summary>
		/// Works the same way as the two-letter version, but with three-letter region and language
		/// codes.
		/// </summary>
		public static string GetThreeLetterIsoCountryCodeByCurrentWindowsLocale()
			{
			try
				{
				System.Globalization.RegionInfo RI = new System.Globalization.RegionInfo(System.Globalization.CultureInfo.CurrentCulture.LCID);

				if (RI != null && !RI.ThreeLetterISORegionName.Equals(""))
					return RI.ThreeLetterISORegionName;
				else
					return CultureInfo.CurrentCulture.ThreeLetterISOLanguageName;
				}
			catch
				{ }
			return "";
			}
		public CountryInfo GetCountryInfoByTwoLetterCountryCode(string sTwoLetterCountryCode)
			{
			try
				{
				foreach (CountryInfo CI in _CountryInfos)
					{
					// Both sides are lower-cased with invariant rules, so "NL" matches "nl". A
					// null argument throws inside the try block, and the method then returns null.
					if (CI.TwoLetterCountryCodeISO3166.ToLowerInvariant().Equals(sTwoLetterCountryCode.ToLowerInvariant()))
						return CI;
					}
				}
			catch
				{ }
			return null;
			}

		public CountryInfo GetCountryInfoByThreeLetterCountryCode(string sThreeLetterCountryCode)
			{
			try
				{
				foreach (CountryInfo CI in _CountryInfos)
					{
					if (CI.ThreeLetterCountryCodeISO3166.ToLowerInvariant().Equals(sThreeLetterCountryCode.ToLowerInvariant()))
						return CI;
					}
				}
			catch
				{ }
			return null;
			}

		/// <summary>
		/// Gets the continent associated with a CountryCode
		/// </summary>
		/// <param name="sTwoLetterCountryCode">2 letter ISOxxxx country code</param>
		/// <returns>continent</returns>
		public JSGItems.EContinent GetContinentForByTwoLetterCountryCode(string sTwoLetterCountryCode)
			{
			try
				{
				foreach (CountryInfo CI in _CountryInfos)
					{
					if (CI.TwoLetterCountryCodeISO3166.ToLowerInvariant().Equals(sTwoLetterCountryCode.ToLowerInvariant()))
						return CI.Continent;
					}
				}
			catch
				{ }
			// Undefined means that no row matched or that the scan threw.
			return JSGItems.EContinent.Undefined;
			}
		/// <summary>
		/// Gets the continent associated with a CountryCode
		/// </summary>
		/// <param name="sThreeLetterCountryCode">3 letter ISOxxxx country code</param>
		/// <returns>continent</returns>
		public JSGItems.EContinent GetContinentForByThreeLetterCountryCode(string sThreeLetterCountryCode)
			{
			try
				{
				foreach (CountryInfo CI in _CountryInfos)
					{
					if (CI.ThreeLetterCountryCodeISO3166.ToLowerInvariant().Equals(sThreeLetterCountryCode.ToLowerInvariant()))
						return CI.Continent;
					}
				}
			catch
				{ }
			return JSGItems.EContinent.Undefined;
			}


		public CountryInfo GetCountryInfoByCurrentWindowsLocale()
			{
			try
				{
				System.Globalization.RegionInfo RI = new System.Globalization.RegionInfo(System.Globalization.CultureInfo.CurrentCulture.LCID);
				if (RI != null)
					{
					// The first pass matches the region code against the table. If no row matches,
					// the second pass tries the culture's language code.
					string CI_Code = RI.TwoLetterISORegionName;
					foreach (CountryInfo CI in _CountryInfos)
						{
						if (CI.TwoLetterCountryCodeISO3166.ToLowerInvariant().Equals(CI_Code.ToLowerInvariant()))
							return CI;
						}
					// This fallback compares a language code with country codes, so it only
					// matches when the two strings happen to be equal.
					CI_Code = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
					foreach (CountryInfo CI in _CountryInfos)
						{
						if (CI.TwoLetterCountryCodeISO3166.ToLowerInvariant().Equals(CI_Code.ToLowerInvariant()))
							return CI;
						}
					}
				}
			catch
				{ }
			return null;
			}
		}
	}
