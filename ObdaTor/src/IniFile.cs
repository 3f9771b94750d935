using System.Collections.Generic;

namespace ObdaTor {
	/// <summary>
	/// The [SECTION] and KEY=VALUE lines of an ini file's text.
	/// </summary>
	public class IniFile {

		private Dictionary<string, Dictionary<string, string>> mSection = new Dictionary<string, Dictionary<string, string>> ();

		public IniFile (string text) {

			int eq;
			string line;
			Dictionary<string, string> sec = null;

			foreach (var l in text.Split ('\n')) {

				line = l.Trim ();
				eq = line.IndexOf ('=');

				if (line.StartsWith ("[") && line.EndsWith ("]")) {

					sec = new Dictionary<string, string> ();
					mSection [line.Substring (1, line.Length - 2)] = sec;
				}
				else if (sec != null && eq > 0) {

					sec [line.Substring (0, eq).Trim ()] = line.Substring (eq + 1).Trim ();
				}
			}
		}

		/// <summary>
		/// A missing section or key gives null; Model asks from the watcher thread, where a throw
		/// would end the program.
		/// </summary>
		public string getString (string section, string key) {

			Dictionary<string, string> sec;
			string value = null;

			if (mSection.TryGetValue (section, out sec)) {

				sec.TryGetValue (key, out value);
			}

			return value;
		}

		public sbyte getInt8 (string section, string key) {

			return sbyte.Parse (getString (section, key));
		}

	}
}
