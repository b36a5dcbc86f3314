/*
 * Checks two things on small graphs. First, each neighbour of the 0.5-weighted start solution on
 * k4.txt must be a spanning tree whose printed cost equals the summed cost of its chosen edges.
 * Second, Forest.TestArc is checked on a triangle loaded from a temporary file.
 */
using System.Collections.Generic;
using System.IO;
using Pareto;
using Search;
using Xunit;

namespace bispantree.Tests
{
    /// <summary>The edge exchanges of the local search and the forest they rest on.</summary>
    public class LocalSearchTests
    {
        /// <summary>
        /// Graph is built from a path, so the lines go to a temporary file. The finally block
        /// deletes that file even if parsing throws.
        /// </summary>
        static Graph LoadGraph(params string[] lines)
        {
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, lines);
            try
            {
                return new Graph(file);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void EveryNeighbourIsASpanningTreeWithItsOwnCost()
        {
            Graph graph = new Graph(ProgramTests.GraphPath("k4.txt"));
            BicriteriaSpanningTree problem = new BicriteriaSpanningTree(graph);
            BaseFront<Solution> neighbours = problem.Neighborhood.ComputeNeighborhoodOf(problem.ComputeWeightedCost(0.5));

            Assert.NotEmpty(neighbours);
            foreach (Solution s in neighbours)
            {
                List<Edge> tree = new List<Edge>();
                Point cost = new Point();
                // Edges whose variable is True in the clause make up the tree, and their costs are
                // summed for comparison with the solution's own.
                foreach (int i in s.Clause.IndexEqualTo(Clause.BoolVar.True))
                {
                    tree.Add(graph.Edges[i]);
                    cost.Add(graph.Edges[i].Cost);
                }
                Assert.Equal(graph.NumberOfNodes - 1, tree.Count);
                Assert.True(ProgramTests.Spans(graph.NumberOfNodes, tree));
                Assert.Equal(cost.ToString(), s.ToString());
            }
        }

        [Theory]
        [InlineData("3 3", false)]
        [InlineData("6 6", true)]
        public void TestArcComparesTheCrossingEdgeWithThePath(string cost02, bool expected)
        {
            // In this triangle, 0-1 costs (1,9), 1-2 costs (5,5) and 0-2 costs the given value;
            // the forest holds 0-1 and 1-2, so 0-2 is the edge outside it.
            Graph graph = LoadGraph("0 1 1 9", "1 2 5 5", "0 2 " + cost02);
            Forest forest = new Forest(graph);
            forest.Add(graph.GetEdge(0, 1));
            forest.Add(graph.GetEdge(1, 2));

            // The tested edge is 0-1, yet the result depends on the cost of 0-2: (3,3) gives false
            // and (6,6) gives true.
            Assert.Equal(expected, forest.TestArc(graph.GetEdge(0, 1)));
        }
    }
}
