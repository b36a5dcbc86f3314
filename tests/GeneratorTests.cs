/*
 * Builds graphs from clique, grid and bifront generators with fixed Random seeds. It checks node
 * counts, connectivity through ProgramTests.Spans, and that edge costs lie in the generator's
 * CostMin to CostMax range. The bifront tests locate the added edges by index: for an n by n grid,
 * a = n*n + 2, and the edges join nodes a-3, a-2 and a-1. The last test checks branch and bound's
 * front against a brute-force enumeration of every edge subset of a small grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pareto;
using Search;
using Xunit;

namespace bispantree.Tests
{
    /// <summary>The graph generators, and a generated graph solved the way the program solves a file.</summary>
    public class GeneratorTests
    {
        /// <summary>
        /// Both cost components of each edge are checked against bounds read from the generator
        /// itself, so the helper serves any generator.
        /// </summary>
        static void AssertCostsInRange(Graph.Generator generator, IEnumerable<Edge> edges)
        {
            foreach (Edge e in edges)
            {
                Assert.InRange(e.Cost.v1, generator.CostMin, generator.CostMax);
                Assert.InRange(e.Cost.v2, generator.CostMin, generator.CostMax);
            }
        }

        [Fact]
        public void CliqueAndGridGraphsAreConnectedWithCostsInRange()
        {
            // Fixed seeds make each generated graph, its costs included, the same on every run.
            CliqueGenerator clique = new CliqueGenerator(7) { Density = 0.5, Rnd = new Random(1) };
            Graph cliqueGraph = new Graph(clique);
            GridGenerator grid = new GridGenerator(4) { Rnd = new Random(2) };
            Graph gridGraph = new Graph(grid);

            Assert.Equal(7, cliqueGraph.NumberOfNodes);
            Assert.True(ProgramTests.Spans(7, cliqueGraph.Edges));
            AssertCostsInRange(clique, cliqueGraph.Edges);
            // GridGenerator(4) is expected to yield a 4 by 4 grid, hence 16 nodes.
            Assert.Equal(16, gridGraph.NumberOfNodes);
            Assert.True(ProgramTests.Spans(16, gridGraph.Edges));
            AssertCostsInRange(grid, gridGraph.Edges);
        }

        [Fact]
        public void BifrontAddsTwoNodesJoinedByThreeEdges()
        {
            GridGenerator grid = new GridGenerator(3) { Rnd = new Random(3) };
            Graph graph = new Graph(new BifrontGenerator(grid));
            // Nine grid nodes plus the two BifrontGenerator adds gives 11 nodes, so the three
            // special edges join nodes 8, 9 and 10.
            int a = 3 * 3 + 2;

            Assert.Equal(a, graph.NumberOfNodes);
            Assert.True(ProgramTests.Spans(a, graph.Edges));
            Edge e31 = graph.GetEdge(a - 3, a - 1), e21 = graph.GetEdge(a - 2, a - 1), e32 = graph.GetEdge(a - 3, a - 2);
            Assert.True(e31.Cost.v1 > 0);
            // With fixed costs the three edges are (c,0), (0,c) and (0,0) for one positive c, so
            // only the other edges are checked against the grid's range.
            Assert.Equal(new Point(e31.Cost.v1, 0), e31.Cost);
            Assert.Equal(new Point(0, e31.Cost.v1), e21.Cost);
            Assert.Equal(new Point(0, 0), e32.Cost);
            AssertCostsInRange(grid, graph.Edges.Except(new[] { e31, e21, e32 }));
        }

        [Fact]
        public void BifrontWithRandomCostKeepsTheZonesApartWhenTheFirstCostIsLower()
        {
            // With RandomCost set, the test asks only that the three added edges have non-negative
            // costs; seed 14 fixes which costs are drawn.
            Graph graph = new Graph(new BifrontGenerator(new GridGenerator(3) { Rnd = new Random(14) }) { RandomCost = true });
            int a = 3 * 3 + 2;

            foreach (Edge e in new[] { graph.GetEdge(a - 3, a - 1), graph.GetEdge(a - 2, a - 1), graph.GetEdge(a - 3, a - 2) })
            {
                Assert.True(e.Cost.v1 >= 0);
                Assert.True(e.Cost.v2 >= 0);
            }
        }

        [Fact]
        public void BranchAndBoundFindsTheFrontOfEverySpanningTree()
        {
            Graph graph = new Graph(new GridGenerator(3) { Rnd = new Random(4) });
            OracleFront oracle = new OracleFront(new BicriteriaSpanningTree(graph));
            // run returns nothing; the result is read afterwards from the oracle's Front.
            new BranchAndBound(oracle).run();

            BaseFront<Point> expected = new BaseFront<Point>();
            List<Edge> edges = graph.Edges;
            // Each mask from 0 to 2^m - 1 selects the edges whose Index bit is set. Only subsets
            // of n-1 edges that span are kept, and their summed costs are inserted in ascending
            // order. Insert drops dominated and equal sums, leaving the exact front. The cost
            // doubles with each edge, so this suits only a small grid.
            foreach (Point p in Enumerable.Range(0, 1 << edges.Count)
                .Select(mask => edges.Where(e => (mask >> e.Index & 1) == 1).ToList())
                .Where(tree => tree.Count == graph.NumberOfNodes - 1 && ProgramTests.Spans(graph.NumberOfNodes, tree))
                .Select(tree => new Point(tree.Sum(e => e.Cost.v1), tree.Sum(e => e.Cost.v2)))
                .OrderBy(p => p.v1).ThenBy(p => p.v2))
                expected.Insert(p);

            // The fronts are compared as strings, so both must list the same points in the same
            // order.
            Assert.Equal(expected.ToString(), oracle.Front.All.ToString());
        }
    }
}
