/*
 * Renders text into GDI+ bitmaps and turns bitmap pixels into byte buffers. Measure sizes a string
 * with a shared off-screen Graphics and GetBitmap draws it. GetData and GetGrayScale read the
 * locked 32-bit ARGB pixels back, and GetABGR8888FromGrayScale packs gray values into alpha over
 * white.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace ObdaTor {
	public class PF {

		public static TextFormatFlags TEXT_FORMAT = TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;

		static Graphics sGraphics;

		static Graphics GetGraphics () {

			// Created once on first use and kept only for measuring text.
			if (sGraphics == null) {

				sGraphics = Graphics.FromImage (new Bitmap (16, 16));
				sGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
			}

			return sGraphics;
		}

		public static uint[] GetABGR8888FromGrayScale (byte[] src) {

			var data = new uint[src.Length];

			for (var i = 0; i < src.Length; ++i) {

				// The gray byte becomes the top byte and the lower three bytes are white, so 0x80
				// yields 0x80FFFFFF.
				data [i] = (uint)(src [i] << 24) | 0xFFFFFF;
			}

			return data;
		}

		public static Bitmap GetBitmap (string s, Font font, ValueType color, ValueType backcolor) {

			Bitmap bm = null;
			Graphics graphics = null;

			var size = Measure (s, font);
			var width = size.Width;
			var height = size.Height;

			// A zero-sized measurement returns null rather than a bitmap, so callers must check
			// for null.
			if (width == 0 || height == 0) {

				return null;
			}

			bm = new Bitmap (width, height);
			graphics = Graphics.FromImage (bm);

			// color and backcolor are boxed Color values; a null backcolor skips the clear and
			// leaves the new bitmap's pixels as created.
			if (backcolor != null) {

				graphics.Clear ((Color)backcolor);
			}

			graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

			var point = new Point(0, 0);

			TextRenderer.DrawText (graphics, s, font, point, (Color)color, TEXT_FORMAT);
			graphics.Dispose ();

			return bm;
		}

		public static Bitmap GetBitmap (string s, Font font, ValueType color) {

			return GetBitmap (s, font, color, null);
		}

		public static byte[] GetData (Bitmap bm) {

			BitmapData data = null;
			byte[] buffer = null;

			data = LockBits (bm);
			int size = data.Stride * bm.Height;
			buffer = new byte[size];
			Marshal.Copy (data.Scan0, buffer, 0, size);

			bm.UnlockBits (data);

			return buffer;
		}

		/// <summary>Bitmap --> GrayScale(8bit)</summary>
		/// <param name="width">if greater than bm.Width, rest of bm.Width is zero</param>
		public static byte[] GetGrayScale (Bitmap bm, int width) {

			byte[] data = null;
			var buffer = default (byte[]);

			data = new byte[width * bm.Height];
			buffer = GetData (bm);

			for (var i = 0; i < bm.Height; ++i) {

				for (var j = 0; j < bm.Width; ++j) {

					// GetData gives 4 bytes a pixel, so rows have no padding beyond Width*4.
					var p = (i * bm.Width + j) << 2;

					// Weights 37, 366 and 109 on blue, green and red sum to 512, so the shift by 9
					// averages them; white gives 255*512>>9 = 255.
					data [i * width + j] = (byte)((buffer [p] * 37 + buffer [p | 1] * 366 + buffer [p | 2] * 109) >> 9);
				}
			}

			return data;
		}

		public static byte[] GetGrayScale (Bitmap bm) {

			return GetGrayScale (bm, bm.Width);
		}

		public static BitmapData LockBits (Bitmap bm) {

			var rect = new Rectangle (0, 0, bm.Width, bm.Height);
			// Format32bppArgb fixes 4 bytes per pixel, stored blue, green, red, alpha in memory,
			// which GetGrayScale's offsets rely on.
			var data = bm.LockBits (rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

			return data;
		}

		public static Size Measure (string s, Font font) {

			var size = new Size (int.MaxValue, int.MaxValue);

			return TextRenderer.MeasureText (GetGraphics (), s, font, size, TEXT_FORMAT);
		}

	}
}
