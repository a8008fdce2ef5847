// Stand-in for TestStand's TSUtils MiscUtil: string look-ups in TestStand-style language files, every
// *.ini under <Components>/Language/English, sections [CATEGORY] of lines SYMBOL = "text". Not TestStand itself; see README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.TSUtils
{
	public static class MiscUtil
	{
		private static string mStringsFolder;
		private static Dictionary<string, string> mStrings;	// text by "CATEGORY SYMBOL"

		/// <summary>
		/// The string of the symbol in the category; the symbol itself when there is none.
		/// </summary>
		public static string RString(Engine engine, string category, string symbol)
		{
			bool found;
			return RString(engine, category, symbol, out found);
		}

		/// <summary>
		/// The string of the symbol in the category; the symbol itself, and found false, when there is none.
		/// </summary>
		public static string RString(Engine engine, string category, string symbol, out bool found)
		{
			string text;
			found = GetStrings(engine).TryGetValue(category + " " + symbol, out text);
			return found ? text : symbol;
		}

		/// <summary>
		/// Replaces the Text of the control, and of every control inside it, that is a symbol of the category with its string.
		/// </summary>
		public static void Translate(Engine engine, string category, Control control)
		{
			bool found;
			string text = RString(engine, category, control.Text, out found);
			if (found)
				control.Text = text;
			foreach (Control child in control.Controls)
			{
				Translate(engine, category, child);
			}
		}

		private static Dictionary<string, string> GetStrings(Engine engine)
		{
			string folder = Path.Combine(engine.GetTestStandPath(TestStandPaths.Components), "Language", "English");
			if (folder != mStringsFolder)
			{
				Dictionary<string, string> strings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				foreach (string file in Directory.GetFiles(folder, "*.ini"))
				{
					string category = "";
					foreach (string fileLine in File.ReadAllLines(file))
					{
						string line = fileLine.Trim();
						int equals = line.IndexOf('=');
						if (line.StartsWith("[") && line.EndsWith("]"))
							category = line.Substring(1, line.Length - 2);
						else if (equals > 0 && !line.StartsWith(";"))
						{
							string text = line.Substring(equals + 1).Trim();
							if (text.Length > 1 && text.StartsWith("\"") && text.EndsWith("\""))
								text = text.Substring(1, text.Length - 2);
							strings[category + " " + line.Substring(0, equals).Trim()] = text;
						}
					}
				}
				mStrings = strings;
				mStringsFolder = folder;
			}
			return mStrings;
		}
	}
}
