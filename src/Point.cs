/*
 * Holds a pair of long costs for the two criteria, with in-place updates and operators that return
 * new points. It orders points in two ways: <= and >= compare both coordinates, while CompareTo is
 * lexicographic.
 */
using System;

namespace Pareto
{
    public class Point : IComparable<Point>, IEquatable<Point>
    {
        public long v1 = 0;
        public long v2 = 0;

        public Point()
        {}

        public Point(Point p)
        {
            v1 = p.v1;
            v2 = p.v2;
        }

        public Point(long u1, long u2)
        {
            v1 = u1;
            v2 = u2;
        }

        /// <summary>
        /// Parses both costs as 64-bit integers; non-numeric text throws.
        /// </summary>
        public Point(string u1, string u2)
        {
            v1 = Convert.ToInt64(u1);
            v2 = Convert.ToInt64(u2);
        }

        public void Set(Point p)
        {
            v1 = p.v1;
            v2 = p.v2;
        }

        public void Add(Point p)
        {
            v1 += p.v1;
            v2 += p.v2;
        }

        public void Subtract(Point p)
        {
            v1 -= p.v1;
            v2 -= p.v2;
        }

        public Point Abs { get { return new Point(Math.Abs(v1), Math.Abs(v2)); } }

        /// <summary>
        /// Blends the two costs: w = 1 gives v1, w = 0 gives v2, and w = 0.25 on (4, 8) gives 1 + 6
        /// = 7.
        /// </summary>
        public double Weighted(double w)
        {
            return w * v1 + (1 - w) * v2;
        }

        public long Balance { get { return Math.Abs(v1 - v2); } }
        public long Max { get { return Math.Max(v1, v2); } }
        public long Min { get { return Math.Min(v1, v2); } }

        public static Point operator +(Point a, Point b)
        {
            return new Point(a.v1 + b.v1, a.v2 + b.v2);
        }

        public static Point operator -(Point a, Point b)
        {
            return new Point(a.v1 - b.v1, a.v2 - b.v2);
        }

        /// <summary>
        /// Cross product of the two vectors: (1, 2) ^ (3, 4) is 1*4 - 2*3 = -2, and 0 means the
        /// vectors are collinear.
        /// </summary>
        public static long operator ^(Point a, Point b)
        {
            return a.v1 * b.v2 - a.v2 * b.v1;
        }

        /// <summary>
        /// Componentwise, so both can be false: neither (1, 3) &lt;= (2, 2) nor the reverse holds.
        /// </summary>
        public static bool operator <=(Point a, Point b)
        {
            return a.v1 <= b.v1 && a.v2 <= b.v2;
        }

        public static bool operator >=(Point a, Point b)
        {
            return a.v1 >= b.v1 && a.v2 >= b.v2;
        }

        /// <summary>
        /// Explicit implementation, reached only through IComparable&lt;Point&gt; such as by
        /// sorting; orders by v1, then v2.
        /// </summary>
        int IComparable<Point>.CompareTo(Point other)
        {
            int c = v1.CompareTo(other.v1);
            return (c != 0) ? c : v2.CompareTo(other.v2);
        }

        public override string ToString()
        {
            return "(" + v1.ToString() + "," + v2.ToString() + ")";
        }

        public bool Equals(Point other)
        {
            return v1 == other.v1 && v2 == other.v2;
        }
    }
}
