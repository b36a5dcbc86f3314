/*
 * Builds the local-search neighborhood of a spanning-tree solution. For each non-mandatory edge of
 * its tree, it tries exchanging that edge for each edge Cocycle returns and collects the resulting
 * candidates in a front.
 */
using System;
using Pareto;
using Search;

namespace bispantree
{
    class NeighborSpanningTree : Neighborhood
    {
        private Graph graph;

        public NeighborSpanningTree(Graph g)
        {
            graph = g;
        }

        public override BaseFront<Solution> ComputeNeighborhoodOf(Solution solution)
        {
            BaseFront<Solution> N = new BaseFront<Solution>();
            Clause u = solution.Clause;
            Forest f = new Forest(graph, u);
            foreach (Edge e in f.Edges)
            {
                if (e.Mandatory) continue;
                int index = e.Index;
                Clause v = new Clause(u);
                v[index] = Clause.BoolVar.False;
                Solution v0 = new Solution(solution);
                v0.Subtract(e.Cost);
                // Skips an edge whose removal leaves the cost unchanged.
                if (v0.Equals(solution)) continue;
                Solution sv = null;
                foreach (Edge h in f.Cocycle(e))
                {
                    // An h costing at least as much as e in both criteria is skipped.
                    if (e.Cost <= h.Cost) continue;
                    if (sv == null)
                        sv = new Solution(v0);
                    else
                        sv.Set(v0);
                    sv.Add(h.Cost);
                    if (N.Insert(sv))
                    {
                        sv.Clause = new Clause(v);
                        sv.Clause[h.Index] = Clause.BoolVar.True;
                        // Once inserted, sv belongs to N, so the next candidate gets a new object;
                        // a rejected sv is reused.
                        sv = null;
                    }
                }
            }
            return N;
        }
    }

}
