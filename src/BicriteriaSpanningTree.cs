/*
 * Models a spanning-tree problem with two costs per edge as a subproblem of the search, where a
 * Clause marks each edge as forced in (True), forbidden (False) or Free. The constructors fold the
 * forced edges into a union-find array, defaultComponents, and sum their cost. They throw
 * UnfeasibleClauseException if those edges close a cycle. Propagate then forbids each Free edge
 * that would close a cycle and rejects the node when too few edges remain. ComputeWeightedCost
 * completes the forced forest with a Kruskal pass over the Free edges, and the Clone methods turn
 * infeasibility into null for their callers.
 */
using System;
using System.Collections.Generic;
using Pareto;
using Search;

namespace bispantree
{
    internal class BicriteriaSpanningTree : IBicriteriaProblem
    {
        private const Clause.BoolVar True = Clause.BoolVar.True;
        private const Clause.BoolVar False = Clause.BoolVar.False;
        private const Clause.BoolVar Free = Clause.BoolVar.Free;

        protected Graph graph;

        /// <summary>
        /// Union-find over nodes: a negative entry marks a root and holds minus the size of its
        /// component, and a non-negative entry is the node's parent. The merges in the constructors
        /// redirect every child of the absorbed root, so each non-root entry points straight at its
        /// root, which Propagate relies on.
        /// </summary>
        private int[] defaultComponents;

        /// <summary>
        /// Root node: chains to the full constructor with a fresh clause sized to the edge count.
        /// </summary>
        public BicriteriaSpanningTree(Graph graph)
            : this(graph, new Clause(graph.NumberOfEdges))
        { }

        /// <summary>
        /// Propagate writes False into this clause, and it is the same Clause object the caller
        /// passed in.
        /// </summary>
        protected Clause partialSolution = null;
        /// <summary>
        /// Counts forced edges; RemoveEdges refuses to run unless it is 0.
        /// </summary>
        private int defaultSize = 0;           // sum of defaultComponents, defaultSize = 0 <=> defaultComponents[i] = -1 for each i
        /// <summary>
        /// Edges set False, either by the clause or by Propagate; the feasibility bound in
        /// Propagate uses it.
        /// </summary>
        private int nbForbidden = 0;
        /// <summary>
        /// Summed two-criteria cost of the forced edges; ComputeWeightedCost starts each tree from
        /// it.
        /// </summary>
        private Point defaultCost = new Point();

        /// <summary>
        /// Builds a child from father by fixing one edge, reusing father's union-find instead of
        /// rescanning the whole clause; PartialFront.NewDescendant sets u[index] before calling
        /// here.
        /// </summary>
        public BicriteriaSpanningTree(BicriteriaSpanningTree father, Clause u, int index, bool value)
        {
            graph = father.graph;
            partialSolution = u;

            int nbNodes = graph.NumberOfNodes;

            // Copied element by element so the merges below leave father's array untouched.
            defaultComponents = new int[nbNodes];
            for (int i = 0; i < nbNodes; i++)
                defaultComponents[i] = father.defaultComponents[i];
            nbForbidden = father.nbForbidden;
            // A new Point, so adding the edge cost here leaves the father's total as it was.
            defaultCost = new Point(father.defaultCost);
            defaultSize = father.defaultSize;

            Edge edge = graph.Edges[index];
            if (value)
            {
                int i = edge.Node1;
                int j = edge.Node2;

                while (defaultComponents[i] >= 0) i = defaultComponents[i];
                while (defaultComponents[j] >= 0) j = defaultComponents[j];
                // Both endpoints share a root, so forcing this edge would close a cycle among the
                // forced edges.
                if (i == j)
                    throw new UnfeasibleClauseException();
                defaultCost.Add(edge.Cost);
                // Union by size: roots store minus their size, so the smaller value is the larger
                // component. Example: i at -3 and j at -1 gives -3 <= -1, so j joins i and i
                // becomes -4.
                if (defaultComponents[i] <= defaultComponents[j])
                {
                    defaultComponents[i] += defaultComponents[j];
                    defaultComponents[j] = i;
                    // Redirect j's former children to i so every node keeps pointing directly at
                    // its root.
                    for (int k = 0; k < graph.NumberOfNodes; k++)
                    {
                        if (defaultComponents[k] == j)
                            defaultComponents[k] = i;
                    }
                }
                else
                {
                    defaultComponents[j] += defaultComponents[i];
                    defaultComponents[i] = j;
                    for (int k = 0; k < graph.NumberOfNodes; k++)
                    {
                        if (defaultComponents[k] == i)
                            defaultComponents[k] = j;
                    }
                }
                defaultSize++;
            }
            else
            {
                // A forbidden edge only changes the count, which the check in Propagate uses.
                nbForbidden++;
            }
            // Forbids the Free edges that now close a cycle and rechecks the edge budget.
            Propagate();
        }

        /// <summary>
        /// Builds a node from scratch by scanning the whole clause; Clone(Clause) and the root
        /// constructor use it.
        /// </summary>
        public BicriteriaSpanningTree(Graph graph, Clause u)
        {
            this.graph = graph;
            partialSolution = u;

            int nbNodes = graph.NumberOfNodes;

            defaultComponents = new int[nbNodes];
            for (int i = 0; i < nbNodes; i++)
                defaultComponents[i] = -1;
            // Returning here also skips Propagate, so every node stays its own component and
            // nothing is forbidden.
            if (u.isEmpty())   // the search begin at the root node
                return;
            nbForbidden = 0;
            foreach (Edge e in graph.Edges)
            {
                int j = e.Index;
                // True edges are merged exactly as in the child constructor, False edges are only
                // counted, and Free edges are left to Propagate.
                switch(u[j])
                {
                    case Clause.BoolVar.True:
                    {
                        int i = e.Node1;
                        int k = e.Node2;

                        while (defaultComponents[i] >= 0) i = defaultComponents[i];
                        while (defaultComponents[k] >= 0) k = defaultComponents[k];
                        if (i == k)
                            throw new UnfeasibleClauseException();
                        defaultCost.Add(e.Cost);
                        defaultSize++;
                        if (defaultComponents[i] <= defaultComponents[k])
                        {
                            defaultComponents[i] += defaultComponents[k];
                            defaultComponents[k] = i;
                            for (int l = 0; l < graph.NumberOfNodes; l++)
                            {
                                if (defaultComponents[l] == k)
                                    defaultComponents[l] = i;
                            }
                        }
                        else
                        {
                            defaultComponents[k] += defaultComponents[i];
                            defaultComponents[i] = k;
                            for (int l = 0; l < graph.NumberOfNodes; l++)
                            {
                                if (defaultComponents[l] == i)
                                    defaultComponents[l] = k;
                            }
                        }
                        break;
                    }
                    case Clause.BoolVar.False:
                    {
                        nbForbidden++;
                        break;
                    }
                }
            }
            Propagate();
        }

        /// <summary>
        /// Deletes the given edges from the graph and the matching variables from the clause; it
        /// throws once any edge has been forced.
        /// </summary>
        public void RemoveEdges(Clause edgesToRemove)
        {
            if (defaultSize > 0)
                throw new Exception("The problem can be changed only at the root node");
            // remove the edges structure of the graph
            graph.RemoveEdges(edgesToRemove);
            // remove the variable x too
            partialSolution.RemoveVariables(edgesToRemove);            
        }

        /// <summary>
        /// Marks as False every Free edge whose endpoints already share a forced component, since
        /// taking it would create a cycle; one lookup finds each root because merges keep the array
        /// flat. It then checks that enough edges remain, since a spanning tree needs NumberOfNodes
        /// - 1 of them.
        /// </summary>
        private void Propagate()
        {
            foreach (Edge e in graph.Edges)
            {
                if (partialSolution[e.Index] == Free)
                {
                    int i1 = (defaultComponents[e.Node1] >= 0) ? defaultComponents[e.Node1] : e.Node1;
                    int i2 = (defaultComponents[e.Node2] >= 0) ? defaultComponents[e.Node2] : e.Node2;
                    if (i1 == i2)
                    {
                        partialSolution[e.Index] = False;
                        nbForbidden++;
                    }
                }
            }
            // Example: 5 nodes, 6 edges and 3 forbidden gives 5 + 3 - 1 = 7 > 6, since only 3
            // edges remain for the 4 a tree needs.
            if (graph.NumberOfNodes + nbForbidden - 1 > graph.NumberOfEdges)
                throw new UnfeasibleClauseException();
        }

        /// <summary>
        /// Signals that a clause cannot extend to a spanning tree; the constructors throw it and
        /// the Clone methods turn it into null.
        /// </summary>
        public class UnfeasibleClauseException : Exception
        {
            public UnfeasibleClauseException() : base() { }
        }

        /// <summary>
        /// Builds a spanning tree that holds every forced edge and no forbidden one, using
        /// Kruskal's method on the Free edges in the order GetSortedArcs returns for weight. The
        /// result carries the tree cost and a clause with the chosen edges set True.
        /// </summary>
        public Solution ComputeWeightedCost(double weight)
        {
            List<Edge> sortedArcs = graph.GetSortedArcs(weight);
            int nbNodes = graph.NumberOfNodes;
            // Works on a copy so the node's forced forest is unchanged for later calls.
            int[] components = new int[nbNodes];
            for (int i = 0; i < nbNodes; i++)
                components[i] = defaultComponents[i];

            Solution part = new Solution(defaultCost);
            part.Clause = new Clause(partialSolution);

            // Counts tree edges, starting with the forced edges already merged into
            // defaultComponents.
            int nbForced = defaultSize;
 
            foreach (Edge current in sortedArcs)
            {
                // Forced edges are already in components and defaultCost, and forbidden ones must
                // stay out.
                if (partialSolution[current.Index] != Clause.BoolVar.Free)
                {
                    continue;
                }
                int i = current.Node1;
                int j = current.Node2;
                // Walk to each endpoint's root, then point the endpoint straight at it so later
                // finds from that node take one step.
                if (components[i] >= 0)
                {
                    do
                    {
                        i = components[i];
                    } while (components[i] >= 0);
                    components[current.Node1] = i;
                }

                if(components[j] >= 0)
                {
                    do
                    {
                        j = components[j];
                    } while (components[j] >= 0);
                    components[current.Node2] = j;
                }

                // Same component: the edge would close a cycle.
                if (i == j)
                {
                    continue;
                }
                part.Clause[current.Index] = Clause.BoolVar.True;
                part.Add(current.Cost);
                // Union by size as in the constructors, but without redirecting children, which is
                // why the finds above walk parent chains.
                if (components[i] <= components[j])
                {
                    components[i] += components[j];
                    components[j] = i;
                }
                else
                {
                    components[j] += components[i];
                    components[i] = j;
                }
                nbForced++;
                // A tree on n nodes has n - 1 edges, so the rest of the list cannot add one.
                if (nbForced == graph.NumberOfNodes - 1)
                {
                    break;
                }
            }
            // Fewer than n - 1 edges means the allowed edges leave the graph disconnected;
            // int.MaxValue on both costs marks that no tree exists.
            if (nbForced < graph.NumberOfNodes - 1)
            {
                part.v1 = int.MaxValue;
                part.v2 = int.MaxValue;
            }
            return part;
        }

        public Graph Graph { get { return graph; } }

        /// <summary>
        /// Builds a new node from a whole clause; null means the clause cannot lead to a spanning
        /// tree.
        /// </summary>
        public IBicriteriaProblem Clone(Clause u)
        {
            try
            {
                return new BicriteriaSpanningTree(graph, u);
            }
            catch (UnfeasibleClauseException)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a child of this node with one more edge fixed; null means that choice leaves no
        /// spanning tree.
        /// </summary>
        public IBicriteriaProblem Clone(Clause u, int index, bool value)
        {
            try
            {
                return new BicriteriaSpanningTree(this, u, index, value);
            }
            catch (UnfeasibleClauseException)
            {
                return null;
            }
        }

        #region IBicriteriaProblem Members


        /// <summary>
        /// One Boolean variable per edge.
        /// </summary>
        public int NumberOfVariables
        {
            get { return graph.NumberOfEdges; }
        }

        public Neighborhood Neighborhood
        {
            // A new neighborhood object is built on each read.
            get { return new NeighborSpanningTree(graph); }
        }

        public bool Verbose
        {
            get { return Graph.Verbose; }
        }


        public bool BatchMode
        {
            get { return Graph.BatchMode; }
        }
        #endregion
    }
}
