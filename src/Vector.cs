/*
 * Defines a four-float vector and a 4x4 matrix made of four such vectors, both value types, with
 * position-based indexers. Any index outside 0 to 3 throws IndexOutOfRangeException.
 */
namespace ZalviDor.BattleCore {
	using System;
	
	public struct Vector {
		public float x, y,z,w;
		/// <summary>
		/// Index 0 maps to x, 1 to y, 2 to z and 3 to w.
		/// </summary>
		public float this[int index] {
			get {
				switch(index) {
				case 0: return x;
				case 1: return y;
				case 2: return z;
				case 3: return w;
				default: throw new IndexOutOfRangeException();
				}
			}
			set {
				switch(index) {
				case 0: x = value; break;
				case 1: y = value; break;
				case 2: z = value; break;
				case 3: w = value; break;
				default: throw new IndexOutOfRangeException();
				}
			}
		}
	}

	public struct Matrix {
		public Vector vx,vy,vz,vw;
		/// <summary>
		/// Indexes 0 to 3 select the rows vx to vw. Because Vector is a struct, the getter returns
		/// a copy of the row.
		/// </summary>
		public Vector this[int index] {
			get {
				switch(index) {
				case 0: return vx;
				case 1: return vy;
				case 2: return vz;
				case 3: return vw;
				default: throw new IndexOutOfRangeException();
				}
			}
			set {
				switch(index) {
				case 0: vx = value; break;
				case 1: vy = value; break;
				case 2: vz = value; break;
				case 3: vw = value; break;
				default: throw new IndexOutOfRangeException();
				}
			}
		}
		/// <summary>
		/// The first index picks the row vector and the second picks its component. For example,
		/// [2,1] reads vz.y.
		/// </summary>
		public float this[int row, int col] {
			get {
				switch(row) {
				case 0: return vx[col];
				case 1: return vy[col];
				case 2: return vz[col];
				case 3: return vw[col];
				default: throw new IndexOutOfRangeException();
				}
			}
			set {
				switch(row) {
				// The setter writes into the field vx itself, not a copy, so the matrix changes in
				// place.
				case 0: vx[col] = value; break;
				case 1: vy[col] = value; break;
				case 2: vz[col] = value; break;
				case 3: vw[col] = value; break;
				default: throw new IndexOutOfRangeException();
				}
			}
		}
	}
}
