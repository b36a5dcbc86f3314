/*
 * A Clause that also carries the Pareto front of its subproblem. NewDescendant fixes one variable
 * and asks the front's problem for the matching child problem. It then builds the child's front
 * from the parent's points: points whose clause agrees with the new value are kept. Each extreme
 * optimum that disagrees is recomputed under the child problem, with weight 1 for the first and 0
 * for the second.
 */
using System;
using System.Collections.Generic;
using Search;

namespace Pareto
{
    class PartialFront : Clause
    {
        private Front front = null;   // the Pareto front is computed only by the root clause, its son inherit this set of points

        public PartialFront(int size)
            : base(size)
        {}

        public PartialFront(int size, Front f)
            : base(size)
        {
            front = f;
        }

		/// <summary>
		/// Copies only the variable values; front stays null.
		/// </summary>
		public PartialFront(Clause u) : base(u.Size)
		{
			for (int i = 0; i < Size; i++)
				this[i] = u[i];
		}

        public PartialFront NewDescendant(int index, bool value)
        {
            PartialFront u = new PartialFront(this);
            Clause.BoolVar b = (value) ? Clause.BoolVar.True : Clause.BoolVar.False;
            u[index] = b;
            // Null from Clone means fixing this variable leaves no feasible solution.
            IBicriteriaProblem problem = front.Problem.Clone(u, index, value);
            if (problem == null) return null;   // unfeasibility detected
            LinkedList<Solution> L = new LinkedList<Solution>();
            bool duplicate = false;
            foreach (Solution s in front)
            {
                System.Diagnostics.Debug.Assert(s.Clause != null);
                // A Free entry is taken as False, and this writes into the parent front's own
                // solution clause.
                if (s.Clause[index] == Clause.BoolVar.Free)
                    s.Clause[index] = Clause.BoolVar.False;
                if (s.Clause[index] != b)
                {
                    // A dropped point breaks the run, so the kept point before it does not get its
                    // Supported flag back.
                    duplicate = false;
                    if (s == front.Optimum1)
                        L.AddFirst(problem.ComputeWeightedCost(1));
                    if (s == front.Optimum2)
                        L.AddLast(problem.ComputeWeightedCost(0));
                }
                else
                {
                    // The previous kept point regains Supported only if it had it and this next
                    // point of the parent front is kept too.
                    if (duplicate) L.Last.Value.Supported = true;
                    duplicate = s.Supported;
                    s.Supported = false;
                    L.AddLast(s);
                }
            }
            // Both extremes came out as the same point, so keep one.
            if (L.Count == 2 && L.First.Value.Equals(L.Last.Value)) L.RemoveLast();
            u.front = new Front(problem, L);
            return u;
        }

        public Front Front { get { return front; } }
    }
}
