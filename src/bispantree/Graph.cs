#define DEBUG

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using Pareto;

namespace bispantree {
    /// <summary>A class that holds a graph and how to generate a new graph
    /// </summary>
    public class Graph {
        private List<Edge> edges;
        /// <summary>Arcs sorted according to w1
        /// </summary>
        private List<Edge> edgesCost1;
        /// <summary>Arcs sorted according to w2
        /// </summary>
        private List<Edge> edgesCost2;
        /// <summary>List of arcs storted in w order with w in ]0,1[
        /// </summary>
        private List<SavedList> sortedLists;
        /// <summary>Adjacency matrix
        /// </summary>
        Edge[,] adj;
        private int numberOfNodes = 0;
        private static double Epsilon = 1e-8;
		public static bool Verbose = true;
		public static bool BatchMode = false;

        /// <summary>Constructs a graph from a file.
        /// Format is "node1 node2 cost1 cost2"
        /// </summary>
        public Graph(String fileName) {
            edges = new List<Edge>();

            try {
                // Open the file
                System.IO.FileStream file = new System.IO.FileStream(fileName, System.IO.FileMode.Open);
                System.IO.StreamReader sr = new System.IO.StreamReader(file);

                if (Verbose)
                    Console.WriteLine("Loading graph {0}...", fileName);
                String line = CleanString(sr.ReadLine());
                // Loading stops at the first empty line, so anything after it is ignored.
                while (line != null && line != String.Empty) {
					// A single space is a safe separator because CleanString has collapsed runs of
					// blanks. A line with fewer than four fields throws here, outside the
					// IOException handler.
					String[] ss = line.Split(' ');
  					ss[0] = ss[0].Trim();
                    ss[1] = ss[1].Trim();
                    ss[2] = ss[2].Trim();
                    ss[3] = ss[3].Trim();
                    Edge arc = new Edge(Convert.ToInt32(ss[0]), Convert.ToInt32(ss[1]), new Pareto.Point(ss[2], ss[3]));
					edges.Add(arc);
					// Node ids are taken as zero based; the node count is one past the largest id,
					// and unused ids become isolated nodes.
					numberOfNodes = Math.Max(numberOfNodes, Math.Max(arc.Node1, arc.Node2) + 1);
					line = CleanString(sr.ReadLine());
				}
				sr.Close();
				
				if (Verbose)
					Console.WriteLine("Graph loaded");
            } catch (System.IO.IOException e) {
                Console.WriteLine("An IO Exception has been thrown!");
                Console.WriteLine(e.ToString());
                Console.ReadLine();
                Environment.Exit(1);
            }

			Initialize();
        }

        /// <summary>Use o generate a graph.
        /// </summary>
        public Graph(Generator generator) {
            numberOfNodes = generator.Generates(out edges);
            Initialize();
        }

        /// <summary>Cette routine retire les aretes donnees du graphe associe au probleme.
        /// </summary>
        internal void RemoveEdges(Search.Clause edgesToRemove) {
            // Clause indexes are positions in edges. Every edge is flagged before any is removed,
            // because removing them one by one would shift the positions.
            foreach (int v in edgesToRemove.IndexEqualTo(Search.Clause.BoolVar.True)) {
                Edge arc = edges[v];

                adj[arc.Node1, arc.Node2] = null;
                adj[arc.Node2, arc.Node1] = null;
                arc.Index = -1;
            }

            edges.RemoveAll(HasNegativeIndex);
            // Survivors get fresh indexes, while removed edges keep -1, so the RemoveAll calls
            // below still find them.
            Reindex();
            edgesCost1.RemoveAll(HasNegativeIndex);
            edgesCost2.RemoveAll(HasNegativeIndex);
            foreach (SavedList pl in sortedLists)
                pl.Edges.RemoveAll(HasNegativeIndex);
        }

        private static bool HasNegativeIndex(Edge e) { 
            return e.Index < 0; 
        }

        /// <summary>Retourne l'arc reliant les noeuds node1 et node2.
        /// </summary>
        public Edge GetEdge(int node1, int node2) {
			return adj[node1, node2];
		}

		private void Reindex() { 
			int i = 0;
			foreach (Edge e in edges) {
				e.Index = i;
				++i;
			}
		}

		private void Initialize() {
			// Adjacency matrix
			adj = new Edge[NumberOfNodes, NumberOfNodes];
			foreach (Edge e in edges) {
				if (adj[e.Node1, e.Node2] != null)
					throw new Exception("Multigraph not allowed");
				adj[e.Node1, e.Node2] = e;
				adj[e.Node2, e.Node1] = e;
			}

			// Simplify and FindMandatoryEdges each call Reindex first, because their comparisons
			// break ties on Index.
			Simplify();
			FindMandatoryEdges();

			edges.Sort(new Edge.LargestBalanceFirst());
			// Index now follows the LargestBalanceFirst order.
			Reindex();

			edgesCost1 = new List<Edge>(edges);
			edgesCost1.Sort(new Edge.ArcComparer(1 - Epsilon));

			edgesCost2 = new List<Edge>(edges);
			edgesCost2.Sort(new Edge.ArcComparer(Epsilon));
		}

		public void PreSort() {
			if (sortedLists != null)
				return;

			sortedLists = new List<SavedList>();
			double weight1 = 0;

			List<Edge> arcs = new List<Edge>(edges);
			arcs.Sort(new Edge.ArcComparer(1 - Epsilon));
			sortedLists.Add(new SavedList(1, arcs));

			for (; ; ) {
				// Find the next swap
				double minWeight = 1;
				int swap = -1;
				for (int i = 0; i < arcs.Count - 1; ++i) {
					Edge arc1 = arcs[i];
					Edge arc2 = arcs[i + 1];

					if (arc1.Cost.v2 > arc2.Cost.v2) {
						// The weight on the second cost at which the two weighted costs become
						// equal. For (2,8) then (6,1): -4 / -11 = 0.364, and weights 0.636 and
						// 0.364 give 4.18 for both.
						double weight = (double)(arc1.Cost.v1 - arc2.Cost.v1) / (double)(arc1.Cost.v1 - arc1.Cost.v2 + arc2.Cost.v2 - arc2.Cost.v1);
						if (weight < minWeight) {
							minWeight = weight;
							swap = i;
						}
					}
				}

				// No more swap
				if (swap == -1) {
					break;
				}

				// Swaps closer than Epsilon to the previous breakpoint go into the same saved
				// ordering. The copy is what gets saved, and it keeps receiving swaps until the
				// next breakpoint, so the list saved before it stays fixed.
				if (minWeight > weight1 + Epsilon) {
					arcs = new List<Edge>(arcs);
					// Save the current arcs ordering
					sortedLists.Add(new SavedList(1 - minWeight, arcs));
				}
				weight1 = minWeight;
				Edge swapArc = arcs[swap];
				arcs[swap] = arcs[swap + 1];
				arcs[swap + 1] = swapArc;
			}
			if (Verbose)
                Console.Write(BatchMode ? "{0} " : "{0} presorted orderings of arcs\n", sortedLists.Count);             
		}

		/// <summary>Enlever les aretes inutiles, ie/ les pareto-domine.
		/// </summary>
		private void Simplify() {
			int nbSuppr = 0;
			Reindex();

			bool[] belongsToList = new bool[NumberOfNodes];
			LinkedList<int> list = new LinkedList<int>();

			foreach (Edge arc in edges) {
				int node1 = arc.Node1;
				int node2 = arc.Node2;

				for (int i = 0; i < this.NumberOfNodes; ++i)
					belongsToList[i] = false;

				belongsToList[node1] = true;
				list.AddLast(node1);

				while (list.Count > 0) {
					int next = list.Last.Value;
					list.RemoveLast();
					// A node may be pushed more than once; it is marked when popped.
					belongsToList[next] = true;
					foreach (int adjNode in Adjacent(next)) {
                        if (belongsToList[adjNode])
                            continue; // optim
						// An edge is compared with itself only as false, because of the Index
						// tie-break. The DFS follows only edges better than arc.
						if (adj[next, adjNode] < arc) {
							Edge adjArc = adj[adjNode, node2];

							// A path of strictly better edges joins node1 to node2, so arc is
							// dropped. Clearing the stack also ends the while loop.
							if (adjArc != null && adjArc < arc) {
								++nbSuppr;
								adj[node1, node2] = null;
								adj[node2, node1] = null;
								list.Clear();
								break;
							}
							list.AddLast(adjNode);
						}
					}
				}
			}
			if (Verbose)
                Console.Write(BatchMode ? "{0} " : "{0} edges removed\n", nbSuppr);

			// The edge list is rebuilt from the upper triangle, so edges end up ordered by (Node1,
			// Node2).
			List<Edge> newList = new List<Edge>();
			for (int i = 0; i < numberOfNodes; ++i) {
				for (int j = i + 1; j < numberOfNodes; ++j) {
					Edge arc = adj[i, j];
					if (arc != null) {
						newList.Add(arc);
					}
				}
			}
			edges = newList;

			if (Verbose)
                Console.Write(BatchMode ? "{0} " : "{0} edges left\n", NumberOfEdges);
		}

		/// <summary>Retirer les aretes obligatoires pour le moment, on ajoute chaque arete si elle est dominee
		/// par le reste de l'arbre ... tache facile si l'ordre de tri des aretes est bon (par balance-le plus
		/// equilibre en premier ???).
		/// </summary>
		private void FindMandatoryEdges() {
			int nbSuppr = 0;
			Reindex();

			bool[] belongsToList = new bool[NumberOfNodes];
			LinkedList<int> list = new LinkedList<int>();

			foreach (Edge arc in edges) {
				int node1 = arc.Node1;
				int node2 = arc.Node2;

				for (int i = 0; i < this.NumberOfNodes; ++i)
					belongsToList[i] = false;

				belongsToList[node1] = true;
				list.AddLast(node1);

				while (list.Count > 0) {
					int next = list.Last.Value;
					list.RemoveLast();
					belongsToList[next] = true;
					foreach (int adjNode in Adjacent(next)) {
						// Only edges that arc does not beat are followed, and arc itself is
						// excluded.
						if (belongsToList[adjNode] || adj[next, adjNode] > arc || adj[next, adjNode] == arc)
							continue; // optim
						// On veut savoir si tous les noeuds sont accessibles sans arcs pareto dominant l'arc d'origine
						// Les noeuds sont traites dans un ordre precis et les dominations sont transitives ie/ ok

						Edge adjArc = adj[adjNode, node2];
						if (adjArc != null && !(adjArc > arc)) {
							belongsToList[node2] = true;
							break;
						}
						list.AddLast(adjNode);
					}
				}

				// Arc is mandatory when node2 cannot be reached from node1 without an edge that
				// arc beats.
				if (!belongsToList[node2]) {
					++nbSuppr;
					arc.Mandatory = true;
				}
			}
			if (Verbose)
                Console.Write(BatchMode ? "{0} " : "{0} mandatory edges\n", nbSuppr);
		}


		// Iterate over the list of nodes adjacent to "node".
		public IEnumerable<int> Adjacent(int node) {
			for (int i = 0; i < numberOfNodes; ++i)
				if (adj[i, node] != null)
					yield return i;
		}

        /// <summary>Get a list of presorted arcs on a weighted sum function.
        /// </summary>
        public List<Edge> GetSortedArcs(double weight) {
            // The exact extremes use the Epsilon-sorted lists. These lists, like the saved ones,
            // are the graph's own lists, not copies.
            if (weight == 1.0)
                return edgesCost1;
            if (weight == 0.0)
                return edgesCost2;
			if (sortedLists == null) {
				List<Edge> list = new List<Edge>(Edges);
				list.Sort(new Edge.ArcComparer(weight));
				return list;
			} else {
				int first = 0;
				int last = sortedLists.Count;

				// Finds the last saved ordering whose Weight is still >= weight. Entry 0 has
				// Weight 1. Example: Weights [1, 0.7, 0.4] and weight 0.5 give the 0.7 list.
				while (first + 1 < last) {
					int middle = (first + last) / 2;
					if (sortedLists[middle].Weight >= weight)
						first = middle;
					else
						last = middle;
				}
				return sortedLists[first].Edges;
			}
        }

		/// <summary>Nettoie la chaine de ses espaces en trop.
		/// </summary>
		protected static string CleanString(string s) {
			if (s == null)
				return null;
			s = s.Replace('\t', ' ');
			s = s.TrimStart(' ');
			s = s.TrimEnd(' ');
			int position;
			// Position 0 cannot hold a blank after TrimStart, so > 0 is enough. Each pass removes
			// one blank from a run.
			while ((position = s.IndexOf("  ")) > 0)
			    s = s.Remove(position, 1);
			return s;
		}

        public int NumberOfEdges {
            get { return edges.Count; }
        }
        public List<Edge> Edges {
            get { return edges; }
        }
        public int NumberOfNodes {
			get { return numberOfNodes; }
		}

        /// <summary>Presorted list of arcs with the weight it starts at.
        /// </summary>
        private class SavedList {
            public readonly double Weight;
            public readonly List<Edge> Edges;
            public SavedList(double weight, List<Edge> edges) {
                Weight = weight;
                Edges = edges;
            }
        }

        public abstract class Generator {
            public System.Random Rnd = new Random();

            /// <summary>Returns the size of the grid.
            /// </summary>
            protected int Size;
            public int CostMin = 0;
            public int CostMax = 20;

            public Generator(int size) {
                Size = size;
            }

            public abstract int Generates(out List<Edge> arcs);
        }
    }

    /// <summary>Generate a complete graph of size nodes.
    /// </summary>
    public class CliqueGenerator : Graph.Generator {
		public double Density = 1;

        public CliqueGenerator(int size)
            : base(size) {
        }
        public override int Generates(out List<Edge> arcs) {
            int nbNodes = this.Size;
            arcs = new List<Edge>(nbNodes * (nbNodes - 1) / 2);

            // Assume symmetric graph
            for (int i = 0; i < nbNodes; i++)
                for (int j = i + 1; j < nbNodes; j++)
					if (j == i + 1 || Rnd.NextDouble() < Density) {
						// Rnd.Next(k) gives 0..k-1, so both costs fall in [CostMin, CostMax],
						// which is 0..20 by default.
						Edge arc = new Edge(i, j, new Pareto.Point(CostMin + Rnd.Next(CostMax - CostMin + 1), CostMin + Rnd.Next(CostMax - CostMin + 1)));
                        arcs.Add(arc);
                    }
            return nbNodes;
        }
    }

	/// <summary>Generates a bicriteria graph from a real graph.
	/// </summary>
	public class BifrontGenerator : Graph.Generator {
		private Graph baseGraph;

        public BifrontGenerator(Graph.Generator baseGenerator)
			: this(new Graph(baseGenerator)) {
        }

        public bool RandomCost = false;
		public BifrontGenerator(Graph graph)
			: base(0) {
			baseGraph = graph;
        }
        public override int Generates(out List<Edge> arcs) {
			BicriteriaSpanningTree problem = new BicriteriaSpanningTree(baseGraph);
            Pareto.Solution s = problem.ComputeWeightedCost(0);
            // d is 30% of the gap between the two costs of the weight-0 solution; for (50,10), d =
            // 12.
            int d = (int)(Math.Abs(s.v1 - s.v2) * 0.3);
            // These are the base graph's own Edge objects, so the new graph's Reindex also
            // renumbers them there.
            arcs = new List<Edge>(baseGraph.Edges);
            // a - 3 is the base graph's last node. Only a - 2 and a - 1 are new, and they attach
            // to it.
            int a = baseGraph.NumberOfNodes + 2;

			// Add 2 extreme zones at a given distance (mandatory edges)
            if (RandomCost) {
                arcs.Add(new Edge(a - 3, a - 1, new Pareto.Point(d + Rnd.Next(d), Rnd.Next(d))));
                arcs.Add(new Edge(a - 2, a - 1, new Pareto.Point(Rnd.Next(d), d + Rnd.Next(d))));
                arcs.Add(new Edge(a - 3, a - 2, new Pareto.Point(Rnd.Next(d), Rnd.Next(d))));
            } else {
                arcs.Add(new Edge(a - 3, a - 1, new Pareto.Point(d * 2, 0)));
                arcs.Add(new Edge(a - 2, a - 1, new Pareto.Point(0, d * 2)));
                arcs.Add(new Edge(a - 3, a - 2, new Pareto.Point(0, 0)));
            }

            return a;
        }
    }

	public class GridGenerator : Graph.Generator {
		public GridGenerator(int size)
			: base(size) {
		}
		public override int Generates(out List<Edge> arcs) {
			int nbNodes = Size * Size; // Fonctionne uniquement depuis le generateur d'arbre couvrant ? pas de control sur fichier d'entree
			arcs = new List<Edge>((Size - 1) * (Size - 1));

			for (int y = 0; y < Size; y++)
				for (int x = 0; x < Size; x++) {
					// No right edge is made on the last column, so rows do not wrap into the next
					// row.
					if (x + 1 != Size) {
						// Nodes are numbered row by row. With Size 3, (x=2, y=1) is node 5.
						int i = y * Size + x; // i + 1 appartient bien a la grille (c'est a droite sur la meme ligne)
						Edge arc = new Edge(i, i + 1, new Pareto.Point(CostMin + Rnd.Next(CostMax - CostMin + 1), CostMin + Rnd.Next(CostMax - CostMin + 1)));
						arcs.Add(arc);
					}
					if (y + 1 != Size) {
						int i = y * Size + x;
						Debug.Assert(i + Size < nbNodes); // i + Size appartient bien a la grille (c'est la case d'en dessous sur la meme colonne)
						Edge arc = new Edge(i, i + Size, new Pareto.Point(CostMin + Rnd.Next(CostMax - CostMin + 1), CostMin + Rnd.Next(CostMax - CostMin + 1)));
						arcs.Add(arc);
					}
				}

			return nbNodes;
		}
	}
}
