/*
 * Keeps bicriteria fronts as linked lists of points with v1 strictly rising and v2 strictly
 * falling, which is the order Ok checks. Insert, InsertAfter and MergeWith restore this order
 * after each change by deleting later nodes whose v2 is not lower. GetFrontWeight and GetNadir
 * read a node together with its successor. BestFront rebuilds its Nadir list from the full front
 * and the supported front whenever a solution is added.
 */
#define DEBUG

using System;
using System.Collections.Generic;

using System.Diagnostics;
using System.Drawing;

namespace Pareto
{
  /// <summary>
  /// A Point carrying a Supported flag and an optional Search.Clause, both unset at construction.
  /// </summary>
  public class Solution : Point
  {
    public bool Supported = false;
    public Search.Clause Clause = null;
    
    public Solution(Point p) : base(p) {}
    
    public override string ToString()
    {
      return "("+v1.ToString()+","+v2.ToString()+")";
    }
  }
  
  public class BaseFront<T>
    : LinkedList<T>, IEquatable<BaseFront<T>>
    where T : Point
  { 
    public BaseFront() {}
    public BaseFront(IEnumerable<T> pts) : base(pts) {}
    /*
     * Return a ratio in [0,1] giving the weight of a point of a bicriteria front:
     * the gap to the next point on the second coordinate (width)
     * divided by the sum of the gaps on both coordinates (width + height)
     */
    public static double GetFrontWeight(LinkedListNode<T> node)
    {
      Point a = node.Value;
      Point b = node.Next.Value;
      double width = b.v2 - a.v2;
      double height = a.v1 - b.v1;
      double total = height + width;
      // Both gaps are negative on a valid front, so the ratio stays in [0,1]: a=(1,5) and b=(3,2)
      // give width -3, height -2 and weight 0.6.
      return width / total;
    }
    
    public static Point GetNadir(LinkedListNode<T> node)
    {
      // Corner one unit inside the next point's v1 and this point's v2, so (1,5) followed by (3,2)
      // gives (2,4); node.Next must exist.
      return new Point(node.Next.Value.v1-1,node.Value.v2-1);
    }
    
    public bool Insert(T p)
    {
      if (this.Count == 0) { this.AddFirst(p); return true; }
      
      // A point at or beyond the last v1 can only be appended, and only with a strictly lower v2;
      // every earlier node has a smaller v1.
      if (this.Last.Value.v1 <= p.v1)
      {
        if (this.Last.Value.v1 < p.v1 && this.Last.Value.v2 > p.v2) // not equal
        {
          this.AddLast(p);
          return true;
        }
        else return false;
      }
      // For a new first point, an equal v1 without a lower v2 is rejected; otherwise each
      // following node whose v2 is not lower is beaten in both coordinates and removed.
      if (p.v1 <= this.First.Value.v1)
      {
        if (p.v1 == First.Value.v1 && p.v2 >= First.Value.v2)
          return false;
        this.AddFirst(p);
        while (First.Next != null && First.Next.Value.v2 >= p.v2)
          this.Remove(First.Next);
        return true;
      }
      else
      {
        Debug.Assert(this.Count >= 2);
        // Walks to the last node whose v1 does not exceed p.v1; the last node's v1 is larger here,
        // so the walk stops before the end.
        var t = this.First;
        while (t.Next.Value.v1 <= p.v1)
        {
          t = t.Next;
          if (t.Next == null) return false;     
        }
        
        // p is kept only with a lower v2 than its predecessor; InsertAfter then replaces that node
        // on a v1 tie and prunes the followers.
        if (t.Value.v2 > p.v2) // not an equality case
        {
          this.InsertAfter(t, p);
          return true;
        }
        return false;
      }


    }
    
    public void InsertAfter(LinkedListNode<T> node, T newNode)
    {
      Debug.Assert(node == null || node.List == this);
      if (node == null) // insertion before first element
      {
        this.AddFirst(newNode);
        node = this.First;
      }
      else if (node.Value.v1 == newNode.v1) // the equality case
      {
        node.Value = newNode;
      }
      else
      {
        this.AddAfter(node, newNode);
        node = node.Next;
      }
      
      // Only successors are pruned, so the caller must already have checked that the predecessor's
      // v2 is higher than newNode's.
      while (node.Next != null && node.Next.Value.v2 >= node.Value.v2)
      {
        this.Remove(node.Next);
      }
    }
    
    internal void MergeWith(BaseFront<T> list)
    {
      if (list.Count == 0) return;
      Debug.Assert(list.Ok);
      // Both lists are walked in v1 order, with a tie going to the lower v2, and each node of list
      // is inserted before the first larger node here; an empty list here simply receives every
      // node appended.
      var t1 = this.First;
      var t2 = list.First;
      if (t1 != null)
      {
        while (true)
        {
          if ( (t1.Value.v1 < t2.Value.v1)
              || (t1.Value.v1 == t2.Value.v1 && t1.Value.v2 <= t2.Value.v2))
          {
            t1 = t1.Next;
            if (t1 == null) break;
          }
          else
          {//Add t2 before t1
            this.AddBefore(t1, t2.Value);
            t2 = t2.Next;
            if (t2 == null) break;
          }
        }
      }
      while (t2 != null) //Add the remaining objects of list
      {
        this.AddLast(t2.Value);
        t2 = t2.Next;
      }
      // Removes each node whose v2 is not lower than the kept node before it, which restores the
      // Ok order.
      t1 = this.First;
      while (t1.Next != null)
      {
        if (t1.Next.Value.v2 >= t1.Value.v2)
          this.Remove(t1.Next);
        else
          t1 = t1.Next;
        }
      Debug.Assert(this.Ok);
    }
    
    public bool Ok
    {
      get
      {
        for (var n = this.First; n != null && n.Next != null; n = n.Next)
        {
          if (n.Value.v1 >= n.Next.Value.v1) return false;
          if (n.Value.v2 <= n.Next.Value.v2) return false;
        }
        return true;
      }
    }
    
    public T Optimum1
    {
      get
      {
        return this.First.Value;
      }
    }
    
    public T Optimum2
    {
      get
      {
        return this.Last.Value;
      }
    }
    
    public override string ToString ()
    {
      string s = "";
      foreach(var t in this)
        s += t.ToString ();
      return s;
    }
    
    public bool Equals (BaseFront<T> other)
    {
      if (this.Count != other.Count) return false;

      {
        var t1 = this.First;
        var t2 = other.First;
        while (t1 != null)
        {
          if (!t1.Value.Equals(t2.Value))
            return false;
          t1 = t1.Next;
          t2 = t2.Next;
        }
        return true;
      }
    }
  }
    
  public class BestFront
    {
      private IBicriteriaProblem problem;
      public Front All;
      public Front Supported;
      public BaseFront<Point> Nadir;
      
      public BestFront (Front all, Front supported)
      {
        if (all.Problem != supported.Problem)
          throw new Exception("Fronts from different problems");
        this.problem = all.Problem;
        this.All = all;
        this.Supported = supported;
        ComputeNadir();
      }
      
      private void ComputeNadir()
      {
        //nadir = { y : (y1,y2+1) dominates z for any z in the sup-sup front }
        //(using the sup front seems valid but the sup-sup front is larger)
        Nadir = new BaseFront<Point>();
        if (Supported.Count == 1) return;   // one point best in both costs: nothing left to improve
        
        var tAll = All.First;
        var tSup = Supported.First;
        // tAll walks every point of the full front while lineDir follows the current supported
        // segment; tSup moves on once tAll reaches the next supported v1, and the walk ends at the
        // last supported point.
        var lineDir = tSup.Next.Value - tSup.Value;

        while(true)
        {
          var p = BaseFront<Solution>.GetNadir(tAll);
          Point u = p - tSup.Value;
          if ((lineDir ^ u) >= 0) Nadir.AddLast(p);
          
          tAll = tAll.Next;
          if (tAll.Value.v1 == tSup.Next.Value.v1)
          {
            tSup = tSup.Next;
            if (tSup.Next == null) break;
            lineDir = tSup.Next.Value - tSup.Value;
          }
        }
      }

      internal void Add (Solution solution)
      {
        All.Insert(solution);
        ComputeNadir();

        All.Refresh();
      }
      
      internal void RemoveEdges (Search.Clause edgesToRemove)
      {
        All.RemoveEdges(edgesToRemove);
      }

      public void ShowForm()
      {
        All.ShowForm();
      }
      
      public void RunForm()
      {
        All.RunForm();
      }
      
      public bool Ok { get { return All.Ok && Supported.Ok && Nadir.Ok; } }  
    }
}
