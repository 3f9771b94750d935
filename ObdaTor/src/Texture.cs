/*
 * Wraps one GL 2D texture with nearest filtering and RGBA storage. It is created either empty at a
 * given size or from a GDI+ bitmap, and it remembers size, format and type so later uploads and
 * resizes reuse them.
 */
namespace ObdaTor {
	public class Texture {

		public ushort mWidth;
		public ushort mHeight;
		public uint mFormat;
		public uint mType;
		public uint mID;

		public Texture(ushort width, ushort height, uint format, uint type) {

			mWidth = width;
			mHeight = height;
			mFormat = format;
			mType = type;

			mID = GL.CreateTexture ();
			// The texture is bound first because the filter and image calls act on the bound
			// texture.
			bind ();
			TUGL.TexParameterFilter (GL.NEAREST);
			GL.TexImage2D (GL.TEXTURE_2D, 0, GL.RGBA, width, height, 0, format, type);
		}

		public Texture(ushort width, ushort height, uint format) : this(width, height, format, GL.UNSIGNED_BYTE) {}

		public Texture (ushort width, ushort height) : this(width, height, GL.RGBA) {}

		private Texture (System.Drawing.Bitmap bm) {

			mWidth = (ushort)bm.Width;
			mHeight = (ushort)bm.Height;
			mFormat = GL.BGRA_EXT;
			mType = GL.UNSIGNED_BYTE;
			mID = GL.CreateTexture ();
			bind ();
			TUGL.TexParameterFilter (GL.NEAREST);
			TUGL.TexImage2D (bm);
		}

		public static Texture CreateFromImage (System.Drawing.Bitmap bm) {

			var texture = new Texture (bm);

			return texture;
		}

		public void bind () {

			GL.BindTexture(GL.TEXTURE_2D, mID);
		}

		/// <summary>テクスチャサイズが小さい時拡張する</summary>
		/// <returns>拡張した場合は<c>true</c> <c>false</c>はサイズ変更なし</returns>
		public bool maxSize (int width, int height) {

			var changed = false;

			// Sizes only grow: a 256x128 texture asked for 200x300 becomes 256x300 and returns
			// true.
			if (mWidth < width) {

				mWidth = (ushort)width;
				changed = true;
			}

			if (mHeight < height) {

				mHeight = (ushort)height;
				changed = true;
			}

			if (changed) {
				
				// This acts on whatever texture is bound, so call bind first.
				GL.TexImage2D (GL.TEXTURE_2D, 0, GL.RGBA, mWidth, mHeight, 0, mFormat, mType);
			}

			return changed;
		}

		public void texSubImage2D<T> (int x, int y, int width, int height, T[] pixels) {

			// Uploads use the format and type stored at construction.
			GL.TexSubImage2D<T>(x, y, width, height, mFormat, mType, pixels);
		}

		public void texSubImage2D (int x, int y, System.Drawing.Bitmap bm) {

			TUGL.TexSubImage2D (x, y, bm);
		}

	}
}
