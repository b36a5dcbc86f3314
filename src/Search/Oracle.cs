/*
 * Abstract oracle for the search: subclasses give the variable count and a dominance test. By
 * default the search starts from a fresh clause and the clause picks which variable to fix. Branch
 * makes two copies that differ only on that variable.
 */
using System;

namespace Search
{
	public abstract class Oracle
	{
		public abstract int NumberOfVariables { get; }
		public abstract bool isDominated(Clause u);

		protected int _nbCalls = 0;
		public Random Rnd = new Random();

		System.DateTime startTime = System.DateTime.Now;

		protected Oracle()
		{
		}

		public virtual Clause getInitialClause(out double record)
		{
			record = double.PositiveInfinity;
			return new Clause(NumberOfVariables);
		}

		public virtual int Instantiate(Clause c)
		{
			return c.freeInstantiation();
		}

		/// <summary>
		/// Frees variable j and keeps it free only if S stays dominated; otherwise the old value is
		/// restored.
		/// </summary>
		public virtual void TryToDeinstantiate(ref Clause S, int j)
		{
			Clause.BoolVar oldValue = S[j];

			S.deinstantiate(j);
			if (!isDominated(S))
				S[j] = oldValue;
		}

		public virtual Clause[] Branch(Clause u)
		{
			Clause[] sons = new Clause[2];

			sons[0] = new Clause(u);
			int i = Instantiate(sons[0]);
			sons[1] = new Clause(sons[0]);
			sons[1][i] = Clause.Not(sons[1][i]);
			return sons;
		}

		public int Calls { get { return _nbCalls; } }
		public TimeSpan Time { get { return System.DateTime.Now - startTime; } }
	}
}
