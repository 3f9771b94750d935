/*
 * Extends Primitive so that each array passed through createBufferData is kept in mData by slot.
 * Later calls can then size color and texcoord buffers from the vertex count, or compute normals
 * from the stored positions and indices. Static helpers build quad and box corner arrays, and
 * createRectZ and createRectangler turn them into full meshes.
 */
using System;

namespace ObdaTor {
	public class PrimitiveEx : Primitive {

		private Array[] mData = new Array[(int)BufType.MAX];

		public static float[] Rect2(float x, float y, float width, float height) {
			return new float[] {
				x, y, x + width, y, x, y + height, x + width, y + height
			};
		}

		public static float[] RectZ(float x, float y, float z, float width, float height) {
			return new float[] {
				x, y, z, x + width, y, z, x, y + height, z,
				x + width, y + height, z
			};
		}

		public static float[] Rectangler(float x, float y, float z, float lx, float ly, float lz) {

			return new float[] {
				x, y, z + lz, x + lx, y, z + lz, x, y + ly, z + lz, x + lx, y + ly, z + lz,
				x, y, z + lz, x, y + ly, z + lz, x, y, z, x, y + ly, z,
				x, y + ly, z + lz, x + lx, y + ly, z + lz, x, y + ly, z, x + lx, y + ly, z,
				x + lx, y + ly, z + lz, x + lx, y, z + lz, x + lx, y + ly, z, x + lx, y, z,
				x + lx, y, z + lz, x, y, z + lz, x + lx, y, z, x, y, z,
				x, y, z, x, y + ly, z, x + lx, y, z, x + lx, y + ly, z
			};
		}

		public void createBufferColor () {

			// One 4-byte color per vertex, each vertex being three position floats: 24 floats give
			// 8 vertices and a 32-byte buffer.
			createBufferColor ((ulong)(mData[(int)BufType.POSITION].Length / 3 * 4));
		}

		public override void createBufferData<T> (Primitive.BufType bt, uint target, T[] data, uint usage) {

			mData [(int)bt] = data;
			base.createBufferData<T>(bt, target, data, usage);
		}

		public void createNormal () {

			// Needs float positions and ushort indices already stored; another element type fails
			// the cast.
			createBufferNormal<float>(TUGL.CreateNormal ((float[])mData [(int)BufType.POSITION], (ushort[])mData [(int)BufType.INDICES]));
		}

		public void createBufferTexCoord () {

			// Two floats, 8 bytes, per vertex.
			createBufferTexCoord ((ulong)(mData[(int)BufType.POSITION].Length / 3 * 8));
		}

		public void createRectZ (float x, float y, float z, float width, float height, byte pnct) {

			createRectZ (x, y, z, width, height, pnct, false);
		}

		public void createRectZ (float x, float y, float z, float width, float height) {

			createRectZ (x, y, z, width, height, 1 << (int)BufType.POSITION);
		}

		public void createRectZ (float x, float y, float z, float width, float height, byte pnct, bool rev) {

			byte[] color = null;
			ushort[] ind = null;

			if ((pnct & (1 << (int)BufType.TEXCOORD)) != 0) {

				var y0 = 0.0F;
				var y1 = 1.0F;

				// Reversed coordinates run v from 1 down to 0, flipping the image vertically.
				if (rev) {

					y0 = 1;
					y1 = -1;
				}

				mBuf [(int)BufType.TEXCOORD] = TUGL.CreateBufferData<float> (GL.ARRAY_BUFFER, Rect2(0, y0, 1, y1), GL.STATIC_DRAW);
			}

			if ((pnct & (1 << (int)BufType.COLOR)) != 0) {

				// Four opaque white RGBA colors, one per corner, matching Attrib's four normalized
				// bytes.
				color = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
				mBuf[(int)BufType.COLOR] = TUGL.CreateBufferData<byte>(GL.ARRAY_BUFFER, color, GL.STATIC_DRAW);
			}

			// createRectZ writes mBuf through TUGL directly, so none of its arrays reach mData.
			mBuf [(int)BufType.POSITION] = TUGL.CreateBufferData<float> (GL.ARRAY_BUFFER, RectZ (x, y, z, width, height), GL.STATIC_DRAW);
			// The corners are ordered (x,y), (x+w,y), (x,y+h), (x+w,y+h), so 0,1,2 and 2,1,3 cover
			// the quad with two triangles.
			ind = new ushort[] {
				0, 1, 2, 2, 1, 3
			};
			mBuf [(int)BufType.INDICES] = TUGL.CreateBufferData<ushort> (GL.ELEMENT_ARRAY_BUFFER, ind, GL.STATIC_DRAW);
			mCInd = ind.Length;
		}

		public void createRectangler(float x, float y, float z, float lx, float ly, float lz) {

			ushort[] ind = null;

			createBufferPosition (Rectangler (x, y, z, lx, ly, lz));
			ind = new ushort[36];

			// Rectangler lists six faces of four corners each, 72 floats in all; each face gets
			// the same two-triangle pattern offset by i*4.
			for (var i = 0; i < 6; ++i) {

				ind[i * 6] = (ushort)(i * 4);
				ind[i * 6 + 1] = (ushort) (i * 4 + 1);
				ind[i * 6 + 2] = (ushort) (i * 4 + 2);
				ind[i * 6 + 3] = (ushort) (i * 4 + 2);
				ind[i * 6 + 4] = (ushort) (i * 4 + 1);
				ind[i * 6 + 5] = (ushort) (i * 4 + 3);
			}

			createBufferIndices<ushort>(ind);
		}

		public void setColorAll(uint abgr) {

			var c = new uint[mData [(int)BufType.POSITION].Length / 3];

			for (var i = 0; i < c.Length; ++i) {

				c [i] = abgr;
			}

			mBuf [(int)BufType.COLOR] = TUGL.CreateBufferData<uint> (GL.ARRAY_BUFFER, c, GL.STATIC_DRAW);
		}

	}
}
