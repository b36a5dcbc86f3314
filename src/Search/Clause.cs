using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Search
{
  class Literal
  {
    private int _index;
    private bool _value;

    public Literal(int index, bool v)
    {
      this._index = index;
      this._value = v;
    }
    
    public int Index
    {
      get { return this._index; }
      set { this._index = value; }
    }

    public bool Value
    {
      get { return this._value; }
      set { _value = value; }
    }
    
    public override string ToString ()
    {
      return (_value ? "+" : "-") + _index.ToString();
    }
  }
  
  /// <summary>
  /// Each variable is Free, False or True. _nbInstantiated must always equal the number of non-Free
  /// entries, because isInstantiated() and isEmpty() read only the count.
  /// </summary>
  public class Clause
  {
    /// <summary>
    /// Represents the state of a boolean variable
    /// </summary>
    public enum BoolVar { Free, False, True }; // free, f, t
    /// <summary>
    /// Shorthand for BoolVar.True value
    /// </summary>
    public const BoolVar True = BoolVar.True;
    /// <summary>
    /// Shorthand for BoolVar.False value
    /// </summary>
    public const BoolVar False = BoolVar.False;
    /// <summary>
    /// Shorthand for BoolVar.Free value
    /// </summary>
    public const BoolVar Free = BoolVar.Free;
    
    private int _size;
    private int _nbInstantiated = 0;
    private BoolVar[] _bits;

    /// <summary>
    /// Initializes a new clause with all booleans variable free (not instanciated)
    /// </summary>
    /// <param name="size">
    /// Number of boolean variables in the clause
    /// </param>
    public Clause(int size)
    {
      this._size = size;
      // Free is the first enum member, the value a new array already holds.
      this._bits = new BoolVar[_size];
      for (int i=0; i<this._size; i++)
      {
        this._bits[i] = BoolVar.Free;
      }
    }
    
    /// <summary>
    /// Member-copy constructor (deep copy)
    /// </summary>
    /// <param name="c">The clause that has to be copied</param>
    public Clause(Clause c) : this(c._size)
    {
      this._nbInstantiated = c._nbInstantiated;
      for (int i=0; i<this._size; i++)
      {
        if (c._bits[i] == Free)
          this._bits[i] = Free;
        else
          this._bits[i] = c[i];
      }
    }

    /// <summary>
    /// Converts t to f and f to t.
    /// Raises a debug failure for Free
    /// </summary>
    /// <param name="b">The boolVar you need the negation</param>
    /// <returns>The negation of b</returns>
    public static BoolVar Not(BoolVar b)
    {
      Debug.Assert(b != Free);
      return b==True ? False : True;
    }
    
    /// <summary>
    /// Returns one free variable of the clause and instantiate it to True
    /// </summary>
    /// <returns>The index of one free variable</returns>
    public int freeInstantiation()
    {
      Debug.Assert(!isInstantiated());
      // Requires at least one free variable, or the scan runs off the array.
      int i=0;
      while (_bits[i]!=Clause.Free) ++i;
      this[i] = Clause.BoolVar.True;
      return i;
    }
    
    /// <summary>
    /// Returns one free variable of the clause and instanciate it to True or False randomly
    /// </summary>
    /// <returns>The index of one free variable</returns>
    public int freeInstantiation(Random random)
    {
      Debug.Assert(!isInstantiated());
      int s = 0;
      foreach(BoolVar v in _bits)
        if (v == Clause.Free)
          ++s;
      // Random.Next(s) gives 0..s-1, and the loop stops on that free variable, counting from zero.
      // Example: [True, Free, False, Free, Free] with a draw of 2 picks index 4.
      s = random.Next(s);
      int i = 0;
      while(true)
      {
        while (_bits[i] != Clause.Free) ++i;
        if (s == 0) break;
        s--; i++;
      }
      this[i] = (random.Next(2)!=0) ? Clause.BoolVar.True : Clause.BoolVar.False;
      return i;
    }
    
    /// <summary>
    /// Sets variable j to free, potentially leading to backtracking
    /// </summary>
    /// <param name="j">Index of variable</param>
    public void deinstantiate(int j)
    {
      Debug.Assert(this.isValidIndex(j));
      // The count drops only for a set variable, keeping it in step with the bits.
      if (this.isInstantiated(j))
      {
        this._bits[j] = Clause.BoolVar.Free;
        this._nbInstantiated--;
      }
      else Debug.Write("Deinstantiate non-instantiated literal", "Warning");
    }

    /// <summary>
    /// Sets all the free variables to <paramref name="v"/>, representing the
    /// the finalization of a backtracking early stop
    /// </summary>
    /// <param name="v">The value you want to instantiate the free variables to</param>
    public void setFreeVariablesTo(bool v)
    {
      if (this.isInstantiated()) return;
      Clause.BoolVar gval = v ? Clause.BoolVar.True : Clause.BoolVar.False;
      // The count can be set outright because every variable is set after the loop.
      this._nbInstantiated = this._size;
      for (int j=0; j<this._size; j++)
      {
        if (this._bits[j]==Clause.Free) this._bits[j] = gval;
      }
    }
    
    /// <summary>
    /// Tests if clause is an instance of <paramref name="u"/>
    /// </summary>
    /// <param name="u">A clause to be tested</param>
    /// <returns>true if and only if this instance of u</returns>
    public bool isAnInstanceOf(Clause u)
    {
      // u must be at least this size. Positions that are free in u impose nothing.
      for (int i=0; i<this._size; i++)
      {
        if (u.isInstantiated(i) && u[i] != this._bits[i])
          return false;
      }
      return true;
    }
    
    /// <summary>
    /// Tests if variable i in instantiated
    /// </summary>
    /// <param name="i">Index of variable</param>
    public bool isInstantiated(int i)
    {
      Debug.Assert(this.isValidIndex(i));
      return this._bits[i] != Clause.BoolVar.Free;
    }

    /// <summary>
    /// Tests if all variables are instantiated
    /// </summary>
    public bool isInstantiated()
    {
      return _nbInstantiated == _size;
    }

    /// <summary>
    /// Tests if no variable is instantiated
    /// </summary>
    public bool isEmpty()
    {
      return _nbInstantiated == 0;
    }
    
    /// <summary>
    /// Check if index is in this clause
    /// </summary>
    /// <param name="index">Variable index</param>
    /// <returns>True if <paramref>index</paramref> is a valid index</returns>
    public bool isValidIndex(int index)
    {
      return index >= 0 && index < this._size;
    }
    
    /// <summary>
    /// Get the literal of a given variable
    /// </summary>
    /// <param name="index">The number of the variable</param>
    /// <returns>The literal of variable <paramref>index</paramref> if it is instantiated, <c>null</c> otherwise</returns>
    internal Literal getLiteral(int index)
    {
      Debug.Assert(isValidIndex(index));
      if (this.isInstantiated(index))
        return new Literal(index, this._bits[index] == Clause.BoolVar.True);
      return null;
    }
  
    /// <summary>
    /// Apply the resolution method between current clause and <paramref>c</paramref>
    /// </summary>
    /// <param name="c">The other clause</param>
    /// <param name="index">The littera containing the resolution variable</param>
    public void resolveWith(Clause c, int index)
    {
      // Resolution on variable index. Both clauses must set it to opposite values, and the result
      // drops it and takes the union of the rest. Example: [+0-1] with [-0+2] on 0 gives [-1+2].
      // Other conflicts are caught only by the asserts.
      for (int i=0; i<this._size; i++)
      {
        if (i == index)
        {
          Debug.Assert(this.isInstantiated(i));
          Debug.Assert(c.isInstantiated(i));
          Debug.Assert(this[i] != c[i]);
          this.deinstantiate(i);
        }
        else
        {
          Debug.Assert(!(this.isInstantiated(i) && c.isInstantiated(i)) || this[i] == c[i]);
          if (!this.isInstantiated(i) && c.isInstantiated(i)) this[i] = c[i];
        }
      }
    }

    public void unionWith(Clause c)
    {
      for (int i=0; i<this._size; i++)
      {
        Debug.Assert(!(this.isInstantiated(i) && c.isInstantiated(i)) || this[i] == c[i]);
        if (!this.isInstantiated(i) && c.isInstantiated(i))
          this[i] = c[i];
      }
    }

    public void orWith(Clause c)
    {
      // Only True in c is copied. False and Free leave this entry unchanged, and a False here
      // becomes True.
      for (int i=0; i<this._size; i++)
      {
        if (c[i] == Clause.BoolVar.True)
          this[i] = Clause.BoolVar.True;
      }
    }
    
    /// <summary>
    /// Tests if this clause is an instance of the union of the members of
    /// <paramref name="f"/>, each with its literal negated
    /// </summary>
    /// <param name="f">A clause family for which we defined the state</param>
    internal bool isSubsumedBy(Family f)
    {
      // The variable of each member's literal must be set in c after the union, since Not rejects
      // Free.
      Clause c = new Clause(this._size);
      foreach(Family.Member m in f)
      {
        c.unionWith(m.clause);
        c[m.literal.Index] = Clause.Not(c[m.literal.Index]);
      }
      
      return this.isAnInstanceOf(c);
    }
    
    /// <summary>
    /// Returns the first index set here but free in c, or -1.
    /// </summary>
    public int notIn(Clause c)
    {
      for (int i=0; i<this._size; i++)
      {
        if (this.isInstantiated(i) && !c.isInstantiated(i))
          return i;
      }
      return -1;
    }
    
    /// <summary>
    /// Enumerates the index j of instantiated variables equal to <paramref>v</paramref>
    /// </summary>
    /// <param name="v">The boolean value to be looked for</param>
    /// <returns>The next index iw</returns>
    public IEnumerable<int> IndexEqualTo(Clause.BoolVar v)
    {
      // Passing Free enumerates the free indices.
      for (int j=0; j<this._size; ++j)
      {
        if (this[j] == v)
          yield return j;
      }
    }

    /// <summary>
    /// Enumerates the index j of variables distinct from <paramref>v</paramref>
    /// </summary>
    /// <param name="v">The boolean value to be looked for</param>
    /// <returns>The next index iw</returns>
    public IEnumerable<int> IndexNotEqualTo(Clause.BoolVar v)
    {
      for (int j=0; j<this._size; ++j)
      {
        if (this[j] != v)
          yield return j;
      }
    }
    
    public override string ToString ()
    {
      string s = "[";
      for (int i=0; i<this._size; i++)
      {
        if (this.isInstantiated(i)) s += (this[i]!=Clause.BoolVar.True ? "-" : "+") + i.ToString();
      }
      s += "]";
      return s;
    }
    
    
    /// <summary>
    /// Returns the size of the clause
    /// </summary>
    public int Size { get { return this._size; } }
    
    /// <summary>
    /// Accessor for the valuation of a given variable.
    /// get: test(valuation(<paramref>index</paramref>))
    /// set: valuation(<paramref>index</paramref>) = <paramref>value</paramref>
    /// </summary>
    /// <param name="index">The index of the variable we want to access</param>
    /// <returns>The truth value of variable index if it is instantiated, <c>Free</c> otherwise.</returns>
    public BoolVar this[int index] { get { return _bits[index]; }
      set
      {
        // Setting Free goes through deinstantiate, and setting a value counts only a formerly free
        // variable, so the count stays right.
        if (value != BoolVar.Free)
        {
          if (!this.isInstantiated(index)) _nbInstantiated++;
          _bits[index] = value;
        }
        else deinstantiate(index);
      }
    }

    /// <summary>
    /// Compacts the bits in place, dropping each index where edgesToRemove is True, while False and
    /// Free entries keep theirs. _size shrinks but the array does not. Example: [T, Free, F, T,
    /// Free] with 1 and 3 removed becomes [T, F, Free], with size 3 and the count going from 3 to
    /// 2. edgesToRemove needs at least _size entries.
    /// </summary>
    internal void RemoveVariables (Clause edgesToRemove)
    {
      if (edgesToRemove.isEmpty()) return;
      int c = 0;
      while (c < _size && edgesToRemove[c] != Clause.BoolVar.True) ++c; // first removed variable
      if (c == _size) return;
      // The first removed variable is counted here because the loop starts after it.
      if (_bits[c] != Clause.BoolVar.Free)
        _nbInstantiated--;
      int o = c; //current overwriting index
      ++c;
      while (c < _size) // non-overwriting index
      {
        if (edgesToRemove[c] != Clause.BoolVar.True)
        {
          _bits[o] = _bits[c];
          ++o;
        }
        else if (_bits[c] != Clause.BoolVar.Free)
          _nbInstantiated--;
        ++c;
      }
      // Entries past the new size keep stale values.
      _size = o;
    }
  }
}
