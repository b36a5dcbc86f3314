using System.Windows.Forms;
using System.Collections.Generic;

using Pareto;

namespace bispantree
{
  /// <summary>
  /// Implements a graph using an adjacency list.
  /// We consider undirected graphs, that is any edge (u,v)
  /// is doubled with (v,u).
  /// Such a graph is useful for jump exchange iterative algorithms
  /// </summary>
  public class Forest
  {
    /// <summary>
    /// Each forest edge is stored at both endpoints, and each entry keeps the same Edge it came
    /// from.
    /// </summary>
    struct Adjacent
    {
      public int To;
      public Edge OriginalEdge;
      
      public Adjacent(int to, Edge edge)
      {
        this.To = to;
        this.OriginalEdge = edge;
      }
    }
    
    struct PathTo
    {
      public int To;
      public List<Edge> Edges;
      
      public PathTo(int to, List<Edge> edges)
      {
        this.To = to;
        this.Edges = edges;
      }
    }
    
    
    /// <summary>
    /// The source graph of the tree
    /// </summary>
    Graph graph;
    /// <summary>
    /// The adjacency list of the forest
    /// </summary>
    List<Adjacent>[] adjacent;
    
    /// <summary>
    /// Initializes a new empty forest
    /// </summary>
    /// <param name="graph">The graph from which all nodes will be extracted</param>
    public Forest(Graph graph)
    {
      // We only copy the reference
      this.graph = graph;
      
      // Initialize adjacency list
      this.adjacent = new List<Adjacent>[graph.NumberOfNodes];
      for (int i=0; i<this.adjacent.Length; ++i) this.adjacent[i] = new List<Adjacent>();
    }
    
    /// <summary>
    /// Copy constructor
    /// </summary>
    /// <param name="forest">The source forest</param>
    public Forest(Forest forest)
    {
      this.graph = forest.graph; // same graph used
      
      // Copy each adjacency list
      this.adjacent = new List<Adjacent>[graph.NumberOfNodes];
      // Each list is copied, so later Add calls on either forest leave the other unchanged.
      for (int i=0; i<this.adjacent.Length; ++i) this.adjacent[i] = new List<Adjacent>(forest.adjacent[i]);
    }
    
    /// <summary>
    /// Creates a forest from a given list of adjacent nodes
    /// </summary>
    /// <param name="graph">The graph on which the search is conducted</param>
    /// <param name="solution">A clause whose variables set to True are the edges of the forest</param>
    public Forest(Graph graph, Search.Clause solution) : this(graph)
    {
      for (int i = 0; i < graph.NumberOfEdges; ++i)
      {
        // Clause variable i stands for graph.Edges[i]; only True selects the edge.
        if (solution[i] == Search.Clause.BoolVar.True)
          Add(graph.Edges[i]);
      }
    }

    /// <summary>
    /// Adds an edge into the adjacency list
    /// </summary>
    /// <param name="edge">The edge we want to add</param>
    public void Add(Edge edge)
    {
      this.adjacent[edge.Node1].Add(new Adjacent(edge.Node2, edge));
      this.adjacent[edge.Node2].Add(new Adjacent(edge.Node1, edge));
    }
    
    /// <summary>
    /// Provides the list of edges in the forest
    /// </summary>
    public IEnumerable<Edge> Edges
    {
      get
      {
        // Every edge sits in two lists, so it is yielded twice, once per endpoint.
        foreach(List<Adjacent> nodeEnum in this.adjacent)
        {
          foreach(Adjacent n in nodeEnum)
            yield return n.OriginalEdge;
        }
      }
    }
    
    /// <summary>
    /// Provides the cocycle of <paramref name="edge"/>
    /// </summary>
    /// <param name="edge">An edge of the forest</param>
    /// <returns>All edges of the graph that join the two parts into which the forest falls without <paramref name="edge"/></returns>
    public IEnumerable<Edge> Cocycle(Edge edge) // WITHOUT ITSELF
    {
      // Zero means not reached; 1 and 2 label the parts on each side of edge.
      int[] side = new int[this.graph.NumberOfNodes];
      Mark(side, edge.Node1, 1, edge);
      Mark(side, edge.Node2, 2, edge);
      foreach(Edge h in this.graph.Edges)
      {
        // The product is 2 only for labels 1 and 2: 1*1=1, 2*2=4, and any 0 gives 0.
        if(h != edge && side[h.Node1] * side[h.Node2] == 2)
          yield return h;
      }
    }
    
    /// <summary>
    /// Gives <paramref name="label"/> to every node that the forest joins to <paramref name="node"/> without <paramref name="edge"/>
    /// </summary>
    void Mark(int[] side, int node, int label, Edge edge)
    {
      // An explicit stack avoids recursion depth; nodes are labelled when pushed, so none is
      // pushed twice.
      Stack<int> stack = new Stack<int>();
      side[node] = label;
      stack.Push(node);
      while (stack.Count > 0)
        foreach(Adjacent n in this.adjacent[stack.Pop()])
        {
          if (n.OriginalEdge != edge && side[n.To] == 0)
          {
            side[n.To] = label;
            stack.Push(n.To);
          }
        }
    }
    
    /// <summary>
    /// Tests if a given edge has an underlying edge both
    /// for 1-criterion and 2-criteria weight better (higher)
    /// and mixed greater
    /// </summary>
    /// <param name="edge">The edge to be tested</param>
    /// <returns><code>True</code> if <paramref name="edge"/> is 2-dominated in the current forest,
    /// <code>False</code> otherwise</returns>
    public bool TestArc(Edge edge)
    {
      bool[] visited = new bool[this.graph.NumberOfNodes];
      for (int i = 0; i < this.graph.NumberOfNodes; ++i)
        visited[i] = false;
      // Marking both ends first keeps each search on its own side of edge.
      visited[edge.Node1] = true;
      visited[edge.Node2] = true;
      
      LinkedList<PathTo> path1a = new LinkedList<PathTo>();
      LinkedList<PathTo> stack1 = new LinkedList<PathTo>();
      
      // Each entry keeps the forest path from Node1; edge lists are copied per branch so sibling
      // paths do not share them.
      stack1.AddLast(new PathTo(edge.Node1, new List<Edge>()));
      while (stack1.Count > 0)
      {
        PathTo pathTo = stack1.Last.Value;
        int node = pathTo.To;
        stack1.RemoveLast();
        path1a.AddLast(pathTo);
        
        visited[node] = true;
        foreach(Adjacent e in this.adjacent[node])
        {
          if (!visited[e.To])
          {
            List<Edge> edges = new List<Edge>(pathTo.Edges);
            edges.Add(e.OriginalEdge);
            stack1.AddLast(new PathTo(e.To, edges));
          }
        }
      }

      LinkedList<PathTo> path2a = new LinkedList<PathTo>();
      LinkedList<PathTo> stack2 = new LinkedList<PathTo>();

      // visited still holds the first search, so nodes reached from Node1 are skipped here.
      stack2.AddLast(new PathTo(edge.Node2, new List<Edge>()));
      while (stack2.Count > 0)
      {
        PathTo pathTo = stack2.Last.Value;
        int node = pathTo.To;
        stack2.RemoveLast();
        path2a.AddLast(pathTo);
        
        visited[node] = true;
        foreach(Adjacent e in this.adjacent[node])
        {
          if (!visited[e.To])
          {
            List<Edge> edges = new List<Edge>(pathTo.Edges);
            edges.Add(e.OriginalEdge);
            stack2.AddLast(new PathTo(e.To, edges));
          }
        }
        
      }
      
      foreach(PathTo pt1 in path1a)
        foreach(PathTo pt2 in path2a)
        {
          // A graph edge between the two sides closes a cycle made of pt1.Edges, edge and
          // pt2.Edges.
          var edgeTest = this.graph.GetEdge(pt1.To, pt2.To);
          if (edgeTest != null)
          {
            // Any edge on that cycle comparing greater than edgeTest makes the result false.
            if (edgeTest < edge)
              return false;
            foreach(Edge e1 in pt1.Edges)
              if (edgeTest < e1)
                return false;
            foreach(Edge e2 in pt2.Edges)
              if (edgeTest < e2)
                return false;
          }
        }
      // True only when no joining graph edge compares below an edge of its cycle.
      return true;
    }
  }
}
