/*
 * Builds a textured mesh from an INI description whose sections name text files of positions,
 * indices, colors, texture coordinates and per-row normal flags, all resolved against the INI's
 * directory. createFromIni loads the texture and fills a PrimitiveEx buffer by buffer. A
 * FileSystemWatcher on the position file's directory then flags buffers in mRenew when their
 * source file changes, and draw rebuilds flagged buffers before drawing. ToBinFromIni writes a
 * short binary header from the same INI.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ObdaTor {
	public class Model {

		private FileSystemWatcher mWatcher;
		private string mDir;
		public IniFile mIni;
		public Texture mTex;
		public PrimitiveEx mPri;
		/// <summary>
		/// One pending-rebuild flag per buffer slot, set by onChanged and cleared by draw.
		/// </summary>
		public bool[] mRenew = new bool[(int)Primitive.BufType.MAX];

		public static Model CreateFromIni(string filename) {

			Model model = null;

			model = new Model();
			// A trailing separator is added so ini file names can be appended directly.
			model.mDir = Path.GetDirectoryName (filename) + Path.DirectorySeparatorChar;
			model.createFromIni (new IniFile(File.ReadAllText (filename)));

			return model;
		}

		public static byte[] ToBinFromIni (string filename) {

			string dir;
			IniFile ini;
			List<byte> bin;

			dir = Path.GetDirectoryName(filename) + Path.DirectorySeparatorChar;
			ini = new IniFile(File.ReadAllText(filename));
			bin = new List<byte>();

			// The header holds four magic bytes, a version digit, then the SCALE exponent as one
			// byte.
			bin.Add((byte)'T');
			bin.Add((byte)'U');
			bin.Add((byte)'M');
			bin.Add((byte)' ');
			
			var version = 0;
			bin.Add((byte)('0' + version));
			bin.Add((byte)ini.getInt8("BASIC", "SCALE"));

			var p = UT.ToFloatJag (UT.Split (File.ReadAllLines (dir + ini.getString ("POSITION", "FILE_0")), 9));

			bin.Add(1); // NPOSITION
			// The row count is stored as 16 bits, low byte first, so 300 rows give 0x2C then 0x01
			// and any higher bits are dropped.
			bin.Add((byte)(p.Length & 0xFF)); // length1
			bin.Add((byte)(p.Length >> 8)); // length2

			bin.Add(1); // NTEXCOORD
			bin.Add(1); // NCOLOR
			bin.Add(1); // NNORMAL
			bin.Add(1); // NINDICES

			var data = bin.ToArray();

			return data;
		}

		public void createBuffer(int type) {

			if (type == (int)Primitive.BufType.TEXCOORD) { createBufferTexCoord(); }
			if (type == (int)Primitive.BufType.COLOR) { createBufferColor(); }
			if (type == (int)Primitive.BufType.NORMAL) { createBufferNormal(); }
			if (type == (int)Primitive.BufType.POSITION) { createBufferPosition(); }
			if (type == (int)Primitive.BufType.INDICES) { createBufferIndices(); }
			// The normals are computed from the positions and indices.
			if (type == (int)Primitive.BufType.POSITION || type == (int)Primitive.BufType.INDICES) { createBufferNormal(); }
		}

		public void createFromIni(IniFile ini) {

			mIni = ini;
			// The texture comes first because createBufferTexCoord divides by its size; positions
			// and indices come before normals because createNormal derives normals from both.
			mTex = Texture.CreateFromImage(UT.ReadBitmap(mDir + mIni.getString("BASIC", "TEXTURE")));
			mPri = new PrimitiveEx ();
			createBufferPosition ();
			createBufferIndices ();
			createBufferColor ();
			createBufferTexCoord ();
			createBufferNormal ();
			mWatcher = new FileSystemWatcher(Path.GetDirectoryName(mDir + mIni.getString("POSITION", "FILE_0")));
			// The watcher covers the whole directory, so changes to other files arrive too and are
			// filtered in onChanged.
			mWatcher.Changed += onChanged;
			mWatcher.EnableRaisingEvents = true;
		}

		private void createBufferIndices() {

			ushort[] i = null;

			Console.WriteLine ("createBufferIndices");
			i = UT.ToUShortArray(File.ReadAllText (mDir + mIni.getString ("INDICES", "FILE_0")).Split (new char[]{ '\t', '\n' }));
			mPri.createBufferIndices<ushort>(i);
		}

		private void createBufferColor() {

			uint[] c = null;

			c = UT.ToUIntArray(File.ReadAllText (mDir + mIni.getString ("COLOR", "FILE_0")).Split (new char[]{ '\t', '\n' }));
			mPri.createBufferColor<uint> (c);
		}

		private void createBufferTexCoord() {

			int i;
			float[] tc = null;

			tc = UT.ToFloatArray(File.ReadAllText (mDir + mIni.getString ("TEXCOORD", "FILE_0")).Split (new char[]{ '\t', '\n' }));

			// Coordinates are pixel pairs turned into 0..1 values: u 64 on a 256-wide texture
			// becomes 0.25.
			for (i = 0; i  < tc.Length; i += 2) {
				
				tc [i] = tc [i] / mTex.mWidth;
				tc [i + 1] = tc [i + 1] / mTex.mHeight;
			}

			mPri.createBufferTexCoord<float> (tc);
		}

		private void createBufferNormal() {

			int i, j;

			ushort[] normal = null;
			int len;

			// Each NORMAL value is a flag for the matching line of the position file; for a 0, the
			// normals computed for that line's floats are overwritten with zeros.
			normal = UT.ToUShortArray (File.ReadAllText (mDir + mIni.getString ("NORMAL", "FILE_0")).Split (new char[]{ '\t', '\n' }));

			var pos = File.ReadAllLines (mDir + mIni.getString ("POSITION", "FILE_0"));

			mPri.createNormal ();

			for (i = 0, j = 0; i < normal.Length; ++i) {

				len = pos [i].Split (new char[]{ '\t' }).Length;

				if (normal [i] == 0) {

					mPri.bufferSubNormal<float> ((ulong)j, new float[len]);
				}

				// j is a byte offset: a line of 9 tab-separated numbers covers 9 floats, so the
				// next line starts 36 bytes later.
				j += len * 4;
			}
		}

		private void createBufferPosition() {

			int i;
			float[] pos = null;

			pos = UT.ToFloatArray(File.ReadAllText (mDir + mIni.getString ("POSITION", "FILE_0")).Split (new char[]{ '\t', '\n' }));
			// SCALE is a power-of-two exponent: a SCALE of 3 multiplies every coordinate by 8.
			var s = (float)Math.Pow(2, mIni.getInt8 ("BASIC", "SCALE"));

			for (i = 0; i < pos.Length; ++i) {
				
				pos [i] = pos [i] * s;
			}

			mPri.createBufferPosition<float> (pos);
		}

		private void onChanged(object sender, FileSystemEventArgs e) {
			
			System.Console.WriteLine ("onChanged " + e.FullPath);
			System.Console.WriteLine (mDir + mIni.getString ("INDICES ", "FILE_0"));
			System.Console.WriteLine (4);

			// Only flags are set here, since the watcher raises events on a thread-pool thread;
			// the GL work waits for draw.
			if (e.FullPath == (mDir + mIni.getString ("TEXCOORD", "FILE_0"))) { mRenew [(int)Primitive.BufType.TEXCOORD] = true; }
			if (e.FullPath == (mDir + mIni.getString ("COLOR", "FILE_0"))) { mRenew [(int)Primitive.BufType.COLOR] = true; }
			if (e.FullPath == (mDir + mIni.getString ("NORMAL", "FILE_0"))) { mRenew [(int)Primitive.BufType.NORMAL] = true; }
			if (e.FullPath == (mDir + mIni.getString ("POSITION", "FILE_0"))) { mRenew [(int)Primitive.BufType.POSITION] = true; }
			if (e.FullPath == (mDir + mIni.getString ("INDICES", "FILE_0"))) { mRenew [(int)Primitive.BufType.INDICES] = true; }

			System.Console.WriteLine (mRenew [(int)Primitive.BufType.INDICES]);
		}

		public void draw (Attrib atr) {

			int i;

			// Pending rebuilds run here, in slot order, before drawing. A file that an editor is
			// still writing may be locked or cut short; the next frame reads it again.
			for (i = 0; i < (int)Primitive.BufType.MAX; ++i) {

				if (mRenew [i]) {

					mRenew [i] = false;
					try {
						createBuffer (i);
					} catch (Exception) {
						mRenew [i] = true;
					}
				}
			}

			mPri.draw(atr);
		}

	}
}
