using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace bispantree {
    /// <summary>Represents an edge of a graph
    /// </summary>
    public class Edge {
        private int node1;
        private int node2;
        /// <summary>Negative if removed.
        /// </summary>
        public int Index = -1;

        private Pareto.Point cost;

        /// <summary>Obligatoire (on peut le faire passer apres simplify? je cherche ses extremites)
        /// </summary>
        public bool Mandatory = false;


        public Edge(int n1, int n2, Pareto.Point c) {
            // Endpoints are stored smallest first, so (a,b) and (b,a) give the same edge; Graph's
            // multigraph check relies on this order.
            node1 = Math.Min(n1, n2);
            node2 = Math.Max(n1, n2);
            cost = c;
        }

        /// <summary>Returns the first node of the arc.
        /// </summary>
        public int Node1 {
            get { return node1; }
        }

        /// <summary>Returns the second node of the arc.
        /// </summary>
        public int Node2 {
			get { return node2; }
		}

        /// <summary>Returns the cost of the arc.
        /// </summary>
        public Pareto.Point Cost {
            get { return cost; }
        }


		/// <summary>
		/// True when e is no worse on both costs and better on one; equal costs fall back to Index,
		/// so an edge is never smaller than itself. Not a total order: for (1,5) and (2,3) both
		/// &lt; and &gt; are false.
		/// </summary>
		public static bool operator <(Edge e, Edge f) {
			if (e.Cost.v1 < f.Cost.v1)
				return e.Cost.v2 <= f.Cost.v2;
			if (e.Cost.v1 > f.Cost.v1)
				return false;
			Debug.Assert(e.Cost.v1 == f.Cost.v1);
			if (e.Cost.v2 < f.Cost.v2)
				return true;
			if (e.Cost.v2 == f.Cost.v2)
				return e.Index < f.Index;
			return false;
		}

		public static bool operator >(Edge e, Edge f) {
			if (e.Cost.v1 > f.Cost.v1)
				return e.Cost.v2 >= f.Cost.v2;
			if (e.Cost.v1 < f.Cost.v1)
				return false;
			Debug.Assert(e.Cost.v1 == f.Cost.v1);
			if (e.Cost.v2 > f.Cost.v2)
				return true;
			if (e.Cost.v2 == f.Cost.v2)
				return e.Index > f.Index;
			return false;
		}

		public override string ToString() {
			return "(" + Node1.ToString() + "->" + Node2.ToString() + ")";
		}

		/// <summary>Basic arc comparer. Compare on a linear combination of the arc cost.
		/// </summary>
		public class ArcComparer : IComparer<Edge> {
			private double weight;
			public ArcComparer(double w) {
				weight = w;
			}
			public int Compare(Edge e1, Edge e2) {
				// Equal weighted costs give 0, and List.Sort is not stable, so tied edges come out
				// in no fixed order.
				return Math.Sign(e1.Cost.Weighted(weight) - e2.Cost.Weighted(weight));
			}
		}

		/// <summary>Arc comparer. Compare on the smallest of the arc costs.
		/// </summary>
		public class LargestBalanceFirst : IComparer<Edge> {
			public LargestBalanceFirst() {
			}
			public int Compare(Edge e1, Edge e2) {
				return Math.Sign(e1.Cost.Min - e2.Cost.Min);
			}
		}
    }
}
