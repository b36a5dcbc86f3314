/*
 * Console entry point that loads a graph from the single command-line argument, builds the
 * spanning-tree problem and its oracle, and runs branch and bound. It then prints the timings,
 * front size and oracle call count, as labeled lines or, in batch mode, as space-separated values
 * on one line. The nested Oracle prepares the problem before the search: it may presort the edges
 * and remove edges whose forcing yields a dominated node. It also forces the mandatory edges into
 * the initial clause and ranks branching edges by the gap between their two costs.
 */
using System;

using Pareto;
using Search;

namespace bispantree
{
    static class Program
    {
        /// <summary>
        /// Point d'entrée principal de l'application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            // Without exactly one argument, the program waits for Enter and ends without
            // searching.
            if (args.Length != 1)
            {
                Console.WriteLine("Wrong number of arguments");
                Console.WriteLine("Press enter to continue...");
                Console.ReadLine();
            }
            else
            {
                int N2 = 0, N1 = 0;
                do
                {
                    DateTime startTime;

                    startTime = DateTime.Now;

                    Graph graph = new Graph(args[0]);
                    BicriteriaSpanningTree BST = new BicriteriaSpanningTree(graph);

                    Oracle oracle = new Oracle(BST);
                    // Kept for the comparison after the search, which reports whether branch and
                    // bound changed the front.
                    Front LS = new Front(oracle.Front.All);
                    Search.BranchAndBound bb = new Search.BranchAndBound(oracle);

                    ConsoleColor color = Console.ForegroundColor;
                    Console.ForegroundColor = System.ConsoleColor.Red;

                    bb.run();

                    Console.ForegroundColor = color;

                    // Ticks are 100 ns, so dividing by 1e7 gives seconds: 25,000,000 ticks print
                    // as 2.5.
                    Console.Write((Graph.BatchMode) ? "{0} " : "Search time  =  {0} s\n", bb.Time.Ticks / 1e7);
                    Console.Write((Graph.BatchMode) ? "{0} " : "Total time   =  {0} s\n", (DateTime.Now.Ticks - startTime.Ticks) / 1e7);
                    Console.Write((Graph.BatchMode) ? "{0} " : "{0} solutions\n", oracle.Front.All.Count);
                    Console.Write((Graph.BatchMode) ? "{0} " : "{0} calls to oracle\n", oracle.Calls);
                    // Batch mode prints True or False where the labeled output prints a sentence.
                    if (Graph.BatchMode)
                            Console.WriteLine("{0} ", oracle.Front.All.Equals(LS));
                    else
                        if (oracle.Front.All.Equals(LS))
                            Console.WriteLine("LS finds the optimum");
                        else
                            Console.WriteLine("LS solution improved by BnB");
                    Console.WriteLine(oracle.Front.All);
                    if (!Graph.BatchMode)
                        oracle.Front.RunForm();

                    N2 = oracle.Front.All.Count;
                }
                while (N1 == N2);
            }
        }

        class Oracle : Pareto.OracleFront
        {
            private Graph graph;

            /// <summary>
            /// When Front.Nadir has at most 10 entries the constructor returns at once; otherwise
            /// it presorts the edges and then shaves the graph.
            /// </summary>
            public Oracle(BicriteriaSpanningTree bst)
                : base(bst)
            {
                graph = bst.Graph;

                if (Front.Nadir.Count <= 10)
                {
                    if (Graph.Verbose && Graph.BatchMode)
                        Console.Write("- - - - ");   // No presort, because the number of edges of every supported solutions is very small (probable).
                    return;
                }

                DateTime startTime;
                startTime = DateTime.Now;
                graph.PreSort();
                if (Graph.Verbose) Console.Write((Graph.BatchMode) ? "{0} " : "Presort time =  {0} s\n", (DateTime.Now.Ticks - startTime.Ticks) / 1e7);

                startTime = DateTime.Now;
                Clause sol = new Clause(NumberOfVariables);
                foreach (Solution sol1 in Front.All) sol.orWith(sol1.Clause);   // sol receive all edges used by some supported non dominated points

                int Nrem = 0;
                PartialFront v0 = new PartialFront(NumberOfVariables, Front.Supported);
                Clause rem = new Clause(NumberOfVariables);
                foreach (int index in sol.IndexNotEqualTo(Clause.BoolVar.True))  // we have to remove edges missing in all the (supported) points
                {
                    // Force one edge that no front point uses; if the resulting node is dominated,
                    // mark the edge for removal.
                    PartialFront v = v0.NewDescendant(index, true);
                    if (isDominated(v))
                    {
                        rem[index] = Clause.BoolVar.True;
                        Nrem++;
                    }
                }
                // RemoveEdges accepts this because BST was built from the root clause and has no
                // forced edge yet.
                bst.RemoveEdges(rem);
                Front.RemoveEdges(rem);
                if (Graph.Verbose)
                {
                    Console.Write((Graph.BatchMode) ? "{0} " : "Shaving removed {0} edges\n", Nrem);
                    Console.Write((Graph.BatchMode) ? "{0} " : "Shaving time =  {0} s\n", (DateTime.Now.Ticks - startTime.Ticks) / 1e7);
                }
                return;
            }

            
            /// <summary>
            /// Starts from the base initial clause and forces every edge marked Mandatory, each
            /// through NewDescendant so the front follows along.
            /// </summary>
            public override Clause getInitialClause(out double record)
            {
                PartialFront u = (PartialFront)base.getInitialClause(out record);
                foreach (Edge e in graph.Edges)
                    if (e.Mandatory)
                        u = u.NewDescendant(e.Index, true);
                return u;
            }

            /// <summary>
            /// Branch keeps the lowest score, so negating the balance picks the edge whose costs
            /// differ most: costs (3, 10) score -7 and beat (5, 6) at -1.
            /// </summary>
            protected override double EvaluateVariable(int i)
            {
                return -graph.Edges[i].Cost.Balance;   // x[i].Balance is the difference between the two costs
            }
        }
    }
}
