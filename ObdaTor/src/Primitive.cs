/*
 * Holds the GL buffer objects of one indexed mesh in slots named by BufType. Slots 0 to 3 are
 * vertex attributes in the same order as Attrib's bit mask, and slot 4 holds indices. Buffers are
 * created from arrays or by size through virtual methods and patched in place with bufferSubData.
 * They are drawn by binding each attribute selected in an Attrib and issuing one DrawElements over
 * mCInd indices.
 */
namespace ObdaTor {
	public class Primitive {

		public uint[] mBuf = new uint[(int)BufType.MAX];
		/// <summary>
		/// Indices are drawn as separate triangles unless mMode is changed.
		/// </summary>
		public uint mMode = GL.TRIANGLES;
		/// <summary>
		/// Number of indices drawn; set together with the index buffer.
		/// </summary>
		public int mCInd;

		public enum BufType {
			TEXCOORD,
			COLOR,
			NORMAL,
			POSITION,
			INDICES,
			MAX
		}

		/// <summary>
		/// Binding target for each slot, used when patching a buffer; only INDICES uses the element
		/// array target.
		/// </summary>
		private static uint[] BUFFER_TARGET = {
			GL.ARRAY_BUFFER,
			GL.ARRAY_BUFFER,
			GL.ARRAY_BUFFER,
			GL.ARRAY_BUFFER,
			GL.ELEMENT_ARRAY_BUFFER
		};

		public virtual void createBuffer (BufType bt, uint target, ulong size, uint usage) {

			// The size is in bytes and is narrowed to int for TUGL.
			mBuf[(int)bt] = TUGL.CreateBuffer (target, (int)size, usage);
		}

		public void createBuffer (BufType bt, uint target, ulong size) {

			createBuffer (bt, target, size, GL.STATIC_DRAW);
		}

		public virtual void createBufferData<T> (BufType bt, uint target, T[] data, uint usage) {

			mBuf[(int)bt] = TUGL.CreateBufferData<T>(target, data, usage);
		}

		public void createBufferData<T> (BufType bt, uint target, T[] data) {

			createBufferData<T>(bt, target, data, GL.STATIC_DRAW);
		}

		public static Primitive CreatePrimitive (uint[] clr, float[] pos, ushort[] ind) {

			Primitive pr = null;
			float[] nrm = null;
			
			pr = new Primitive ();
			// Normals are derived from the positions and indices before any buffer is made.
			nrm = TUGL.CreateNormal (pos, ind);

			pr.mBuf [(int)BufType.COLOR] = TUGL.CreateBufferData<uint> (GL.ARRAY_BUFFER, clr, GL.STATIC_DRAW);
			pr.mBuf [(int)BufType.NORMAL] = TUGL.CreateBufferData<float> (GL.ARRAY_BUFFER, nrm, GL.STATIC_DRAW);
			pr.mBuf [(int)BufType.POSITION] = TUGL.CreateBufferData<float> (GL.ARRAY_BUFFER, pos, GL.STATIC_DRAW);
			pr.mBuf [(int)BufType.INDICES] = TUGL.CreateBufferData<ushort> (GL.ELEMENT_ARRAY_BUFFER, ind, GL.STATIC_DRAW);
			pr.mCInd = ind.Length;

			return pr;
		}

		/// <summary>
		/// pri and mvp are matched by position, so mvp needs at least as many matrices as pri has
		/// entries. invLoc gets each matrix's inverse, which shaders without #version cannot compute.
		/// </summary>
		public static void DrawLocation (Primitive[] pri, Attrib atr, int loc, float[][] mvp, int invLoc = -1) {

			for (var i = 0; i < pri.Length; ++i) {

				GL.UniformMatrix4fv(loc, 1, 0, mvp[i]);
				// With the default invLoc of -1 the GL ignores the inverse upload, but the inverse
				// is still computed.
				GL.UniformMatrix4fv(invLoc, 1, 0, TUGL.Inverse(mvp[i]));
				pri[i].draw(atr);
			}
		}

		/// <summary>
		/// offset is in bytes from the start of the slot's buffer.
		/// </summary>
		public void bufferSubData<T>(BufType bt, ulong offset, T[] data) {

			GL.BindBuffer(BUFFER_TARGET[(int)bt], mBuf[(int)bt]);
			GL.BufferSubData<T>(BUFFER_TARGET[(int)bt], (long)offset, data);
		}

		public void bufferSubColor<T>(ulong offset, T[] data) { bufferSubData(BufType.COLOR, offset, data); }

		public void bufferSubNormal<T>(ulong offset, T[] data) { bufferSubData(BufType.NORMAL, offset, data); }

		public void bufferSubTexCoord<T>(ulong offset, T[] data) { bufferSubData(BufType.TEXCOORD, offset, data); }

		public void draw(Attrib atr) {

			// Slots 0 to 3 line up with Attrib's bits, so slot i's buffer is bound before
			// attribute i is pointed at it.
			for (var i = 0; i < 4; ++i) {

				if ((atr.mPNCT & (1 << i)) != 0) {

					GL.BindBuffer(GL.ARRAY_BUFFER, mBuf[i]);
					atr.enableVertex(i);
				}
			}

			GL.BindBuffer(GL.ELEMENT_ARRAY_BUFFER, mBuf[(int)BufType.INDICES]);
			// Indices are always read as unsigned shorts, so the index buffer has to hold ushort
			// data.
			GL.DrawElements(mMode, mCInd, GL.UNSIGNED_SHORT, 0);
		}

		public void createBufferIndices<T>(T[] data, uint usage) {

			createBufferData<T>(BufType.INDICES, GL.ELEMENT_ARRAY_BUFFER, data, usage);
			// mCInd counts elements, not bytes: six ushort indices draw two triangles.
			mCInd = data.Length;
		}

		public void createBufferIndices<T>(T[] data) { createBufferIndices<T>(data, GL.STATIC_DRAW); }

		public void createBufferTexCoord(ulong size, uint usage) {
			createBuffer(BufType.TEXCOORD, GL.ARRAY_BUFFER, size, usage);
		}

		public void createBufferTexCoord(ulong size) { createBufferTexCoord(size, GL.STATIC_DRAW); }

		public void createBufferColor(ulong size, uint usage) {
			createBuffer(BufType.COLOR, GL.ARRAY_BUFFER, size, usage);
		}

		public void createBufferColor(ulong size) { createBufferColor(size, GL.STATIC_DRAW); }

		public void createBufferTexCoord<T>(T[] data, uint usage) {

			createBufferData<T>(BufType.TEXCOORD, GL.ARRAY_BUFFER, data, usage);
		}

		public void createBufferTexCoord<T>(T[] data) { createBufferTexCoord<T>(data, GL.STATIC_DRAW); }

		public void createBufferNormal<T>(T[] data, uint usage) {

			createBufferData<T>(BufType.NORMAL, GL.ARRAY_BUFFER, data, usage);
		}

		public void createBufferNormal<T>(T[] data) { createBufferNormal<T>(data, GL.STATIC_DRAW); }

		public void createBufferColor<T>(T[] data, uint usage) {

			createBufferData<T>(BufType.COLOR, GL.ARRAY_BUFFER, data, usage);
		}

		public void createBufferColor<T>(T[] data) { createBufferColor<T>(data, GL.STATIC_DRAW); }

		public void createBufferPosition<T>(T[] data, uint usage) {

			createBufferData<T>(BufType.POSITION, GL.ARRAY_BUFFER, data, usage);
		}

		public void createBufferPosition<T>(T[] data) { createBufferPosition<T>(data, GL.STATIC_DRAW); }

	}
}
