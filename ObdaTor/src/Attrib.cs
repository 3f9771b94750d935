/*
 * Looks up shader attribute locations for the vertex streams selected by a bit mask, where bit i
 * means texcoord, color, normal and position in that order, and later points each enabled
 * attribute at the buffer currently bound to GL_ARRAY_BUFFER.
 */
namespace ObdaTor {
	public class Attrib {

		private static string[] D_NAME = {
			"texcoord",
			"color",
			"normal",
			"position"
		};
		
		private static int[] D_SIZE = {
			2,
			4,
			3,
			3
		};
		
		private static uint[] D_TYPE = {
			GL.FLOAT,
			GL.UNSIGNED_BYTE,
			GL.FLOAT,
			GL.FLOAT
		};
		
		private static byte[] D_NORM = {
			0,
			1,
			0,
			0
		};
		
		public byte mPNCT;
		public uint[] mAL = new uint[4];
		public int[] mSize;
		public uint[] mType;

		public byte[] mNormalized;

		public Attrib(uint prog, byte pnct,
			string[] name, int[] size, uint[] type,
			byte[] normalized) {

			mPNCT = pnct;
			mSize = size;
			mType = type;
			mNormalized = normalized;

			for (var i = 0; i < name.Length; ++i) {

				// Only attributes whose bit is set get a location; the other mAL entries stay 0.
				if ((pnct & (1 << i)) != 0) {
					
					mAL[i] = (uint)GL.GetAttribLocation (prog, name [i]);
				}
			}
		}

		public Attrib(uint prog, byte pnct) : this (prog, pnct, D_NAME, D_SIZE, D_TYPE, D_NORM) {}

		public void enableVertex (int idx) {

			GL.EnableVertexAttribArray((int)mAL[idx]);
			GL.VertexAttribPointer((int)mAL[idx], mSize[idx], mType[idx], mNormalized[idx], 0, 0);
		}

	}
}
