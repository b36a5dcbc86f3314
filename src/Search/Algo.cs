/*
 * Base for search algorithms: keeps the oracle, its variable count, its random generator and the
 * start time from which Time measures.
 */
using System;


namespace Search
{
	public abstract class Algo
	{
		protected Oracle _oracle;

		protected int _nbVar;
		protected DateTime _startTime;

		public abstract void run();

        public int VerboseLevel = 1;

		protected Random Rnd;

		public Algo(Oracle oracle)
		{
			Rnd = oracle.Rnd;
			_nbVar = oracle.NumberOfVariables;
			_oracle = oracle;
			_startTime = System.DateTime.Now;

		}

		public Oracle Oracle { get { return _oracle; } }
		public TimeSpan Time { get { return System.DateTime.Now - _startTime; } }
	}
}
