/*
 * Keeps settings as name=value lines in FXPresentation.ini beside the assembly, using one
 * dictionary for both reading and writing. Reading runs beginRead, then the read calls, then
 * endRead. Writing runs beginWrite, then the write calls, then endWrite, which replaces the file
 * with only the values set since beginWrite.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace FXPresentation
{
	//  設定ファイル (FXPresentation.ini) : 一行に name=value
	class taldeviaIni {
		private string fileName;
		private Dictionary<string, string> values = new Dictionary<string, string>();

		public taldeviaIni() {
			fileName = Path.Combine(Path.GetDirectoryName(typeof(taldeviaIni).Assembly.Location), "FXPresentation.ini");
		}
		public void beginRead() {
			values.Clear();
			if (!File.Exists(fileName)) {
				return;
			}
			// Each line is split at its first '=', so a value may contain '='. Lines without '='
			// are skipped, and a repeated name keeps its last value.
			foreach (string line in File.ReadAllLines(fileName)) {
				int i = line.IndexOf('=');
				if (i != -1) {
					values[line.Substring(0, i)] = line.Substring(i + 1);
				}
			}
		}
		public void endRead() {
			values.Clear();
		}
		public void readRect(string name, Rectangle def, ref Rectangle rect) {
			// rect starts as the default and is replaced only by exactly four comma-separated
			// integers, so "10,20,300" keeps the default.
			rect = def;
			string value;
			if (!values.TryGetValue(name, out value)) {
				return;
			}
			string[] s = value.Split(',');
			int x, y, width, height;
			if (s.Length == 4 && int.TryParse(s[0], out x) && int.TryParse(s[1], out y)
			  && int.TryParse(s[2], out width) && int.TryParse(s[3], out height)) {
				rect = new Rectangle(x, y, width, height);
			}
		}
		public bool readBool(string name, bool def) {
			string value;
			bool ret;
			if (values.TryGetValue(name, out value) && bool.TryParse(value, out ret)) {
				return ret;
			}
			return def;
		}
		public void beginWrite() {
			values.Clear();
		}
		public void writeRect(string name, Rectangle rect) {
			values[name] = rect.X + "," + rect.Y + "," + rect.Width + "," + rect.Height;
		}
		public void write(string name, bool value) {
			// bool.ToString writes True or False, which readBool's bool.TryParse reads back.
			values[name] = value.ToString();
		}
		public void endWrite() {
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in values) {
				lines.Add(pair.Key + "=" + pair.Value);
			}
			File.WriteAllLines(fileName, lines.ToArray());
		}
	}
}
