using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;

namespace ObdaTor {
	public class UT {

		/// <summary>
		/// The folder of the running program, with no separator at the end.
		/// </summary>
		public static string ExecutableDirectory () {

			return AppDomain.CurrentDomain.BaseDirectory.TrimEnd (Path.DirectorySeparatorChar);
		}

		/// <summary>
		/// Always 32-bit ARGB, since TUGL.TexImage2D uploads 4 bytes a pixel.
		/// </summary>
		public static Bitmap ReadBitmap (string path) {

			Bitmap bm = null;

			using (var img = new Bitmap (path)) {

				bm = img.Clone (new Rectangle (0, 0, img.Width, img.Height), PixelFormat.Format32bppArgb);
			}

			return bm;
		}

		public static string[][] Split (string[] lines, int c) {

			var res = new string[lines.Length][];

			for (var i = 0; i < lines.Length; ++i) {

				res [i] = lines [i].Split ((char)c);
			}

			return res;
		}

		public static float[][] ToFloatJag (string[][] s) {

			return Array.ConvertAll (s, ToFloatArray);
		}

		public static float[] ToFloatArray (string[] s) {

			return Array.ConvertAll (NotEmpty (s), v => float.Parse (v, CultureInfo.InvariantCulture));
		}

		public static ushort[] ToUShortArray (string[] s) {

			return Array.ConvertAll (NotEmpty (s), v => ushort.Parse (v, CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Hexadecimal, with or without 0x, like the 0xAABBGGRR colours.
		/// </summary>
		public static uint[] ToUIntArray (string[] s) {

			return Array.ConvertAll (NotEmpty (s), v => Convert.ToUInt32 (v, 16));
		}

		/// <summary>
		/// The data files end in a newline, so splitting them leaves empty entries.
		/// </summary>
		private static string[] NotEmpty (string[] s) {

			return s.Select (v => v.Trim ()).Where (v => v.Length > 0).ToArray ();
		}

	}
}
