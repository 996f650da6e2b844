// Stand-in for UnityEngine.Matrix4x4 (a 4x4 transform matrix).
using System;

namespace UnityEngine
{
	public struct Matrix4x4
	{
		/// <summary>
		/// A default Matrix4x4 holds no array here, so using it throws, while Unity's default is
		/// the all-zero matrix.
		/// </summary>
		readonly float[,] m;

		Matrix4x4(float[,] m) { this.m = m; }

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			float x = q.x, y = q.y, z = q.z, w = q.w;
			return new Matrix4x4(new float[,] {
				{ (1 - 2 * (y * y + z * z)) * s.x, 2 * (x * y - w * z) * s.y, 2 * (x * z + w * y) * s.z, pos.x },
				{ 2 * (x * y + w * z) * s.x, (1 - 2 * (x * x + z * z)) * s.y, 2 * (y * z - w * x) * s.z, pos.y },
				{ 2 * (x * z - w * y) * s.x, 2 * (y * z + w * x) * s.y, (1 - 2 * (x * x + y * y)) * s.z, pos.z },
				{ 0, 0, 0, 1 } });
		}

		public Vector3 MultiplyPoint(Vector3 p)
		{
			float[] r = new float[4];
			for (int i = 0; i < 4; i++)
				r[i] = m[i, 0] * p.x + m[i, 1] * p.y + m[i, 2] * p.z + m[i, 3];
			return new Vector3(r[0] / r[3], r[1] / r[3], r[2] / r[3]);
		}

		// Gauss-Jordan elimination with partial pivoting; a singular matrix gives zeros, as the engine does.
		public Matrix4x4 inverse
		{
			get
			{
				float[,] a = (float[,])m.Clone();
				float[,] inv = new float[4, 4];
				for (int i = 0; i < 4; i++) inv[i, i] = 1;
				for (int c = 0; c < 4; c++)
				{
					int p = c;
					for (int r = c + 1; r < 4; r++)
						if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
					if (Math.Abs(a[p, c]) < 1e-12f)
						return new Matrix4x4(new float[4, 4]);
					for (int k = 0; k < 4; k++)
					{
						float t = a[c, k]; a[c, k] = a[p, k]; a[p, k] = t;
						t = inv[c, k]; inv[c, k] = inv[p, k]; inv[p, k] = t;
					}
					float d = a[c, c];
					for (int k = 0; k < 4; k++) { a[c, k] /= d; inv[c, k] /= d; }
					for (int r = 0; r < 4; r++)
					{
						if (r == c) continue;
						float f = a[r, c];
						for (int k = 0; k < 4; k++) { a[r, k] -= f * a[c, k]; inv[r, k] -= f * inv[c, k]; }
					}
				}
				return new Matrix4x4(inv);
			}
		}
	}
}
