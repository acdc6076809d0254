using System;
using System.Collections.Generic;
using UnityEngine;

public static class CSVExportFormatter {

	const string QUOTE = "\"";
	const char QUOTECHAR = '"';

	/// <summary>
	/// Steps run in this order: strip the outer quote pair, collapse triple quotes, then collapse
	/// double quotes.
	/// </summary>
	public static string RemoveCSVErrors (this string text, bool quotewrap, bool trippleQuote, bool doubleQuotes) {

		if (quotewrap) { // we need to check if we want to use quotewrapping
			// Both ends must be quotes. With all flags set, """x""" becomes ""x"" after stripping,
			// and "x" after collapsing.
			if (text.Length > 1 && text[0].Equals(QUOTECHAR)) { // removes quotes at the beginning
				if (text[text.Length - 1].Equals(QUOTECHAR)) { // removes quotes at the end
					text = text.Remove(0, 1);
					text = text.Remove(text.Length - 1, 1);
				}
			}
		}
		
		if (trippleQuote) { // we need to check if this one is wanted
			text = text.Replace("\"\"\"", QUOTE); // removes the TRIPPLEQUOTE
		}

		if(doubleQuotes) {
			text = text.Replace("\"\"", QUOTE);
		}		

		return text; // return FINE CSV ;)
	}
}
