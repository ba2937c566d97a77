using System;
using System.Collections.Generic;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// A cell of the hex grid. Rows count down from the top; odd rows sit half a cell to the right
    /// of even rows. Kept in axial coordinates (q, r) so that a direction such as UpLeft is one
    /// fixed offset on every row; col and row convert to the grid's column and row.
    /// </summary>
    public struct VectorHex : IEquatable<VectorHex>
    {
        public int q;
        public int r;

        public VectorHex(int q, int r)
        {
            this.q = q;
            this.r = r;
        }

        public static readonly VectorHex Left = new VectorHex(-1, 0);
        public static readonly VectorHex Right = new VectorHex(1, 0);
        public static readonly VectorHex UpLeft = new VectorHex(0, -1);
        public static readonly VectorHex UpRight = new VectorHex(1, -1);
        public static readonly VectorHex DownLeft = new VectorHex(-1, 1);
        public static readonly VectorHex DownRight = new VectorHex(0, 1);

        private static readonly VectorHex[] s_directions = { Right, UpRight, UpLeft, Left, DownLeft, DownRight };

        public int row
        {
            get { return r; }
        }

        public int col
        {
            get { return q + (r - (r & 1)) / 2; }
        }

        public static VectorHex FromColumnRowCoordinates(int column, int row)
        {
            return new VectorHex(column - (row - (row & 1)) / 2, row);
        }

        /// <summary>Fills the first six entries of neighbors with the cells around center.</summary>
        public static void GetNeighborsNonAlloc(VectorHex center, VectorHex[] neighbors)
        {
            for (int i = 0; i < s_directions.Length && i < neighbors.Length; i++)
                neighbors[i] = center + s_directions[i];
        }

        /// <summary>Every cell at most range steps away, this cell included.</summary>
        public VectorHex[] GetInRange(int range)
        {
            var cells = new List<VectorHex>();
            for (int dq = -range; dq <= range; dq++)
                for (int dr = Math.Max(-range, -dq - range); dr <= Math.Min(range, -dq + range); dr++)
                    cells.Add(new VectorHex(q + dq, r + dr));
            return cells.ToArray();
        }

        public static VectorHex operator +(VectorHex a, VectorHex b)
        {
            return new VectorHex(a.q + b.q, a.r + b.r);
        }

        public static bool operator ==(VectorHex a, VectorHex b)
        {
            return a.q == b.q && a.r == b.r;
        }

        public static bool operator !=(VectorHex a, VectorHex b)
        {
            return !(a == b);
        }

        public bool Equals(VectorHex other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is VectorHex other && this == other;
        }

        public override int GetHashCode()
        {
            return q * 397 ^ r;
        }

        public override string ToString()
        {
            return "(col " + col + ", row " + row + ")";
        }
    }
}
