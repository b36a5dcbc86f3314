/*
 * Resolution search driven by an oracle. obstacle reduces each node to a clause r that the oracle
 * reports dominated. r then either joins the family through a literal where it contradicts the
 * node, or is resolved against the family into s, which replaces one member and prunes later ones.
 * New nodes come from newClauseFromFamily, and the search stops on an empty resolvent.
 */
using System;

using System.Collections;
using System.Diagnostics;

namespace Search
{
	public class ResolutionSearch : Algo
	{
		protected Clause _initialU;

		Family family;

		public ResolutionSearch(Oracle oracle)
			: base(oracle)
		{
			family = new Family();
			_initialU = new Clause(_nbVar);
		}

		public override void run()
		{
			for (Clause newNode = _initialU; newNode != null; newNode = newClauseFromFamily())
			{
				Clause r;
				obstacle(new Clause(newNode), out r);
				while (true)
				{
					int i = 0;
					for (; i < _nbVar; i++)
					{
						if (r.isInstantiated(i) && newNode[i] != r[i]) { break; }
					}
					if (i < _nbVar)
					{
						family.Add(r, r.getLiteral(i));
                        Debug.WriteLineIf((VerboseLevel >= 1), family);

						break;
					}
					else if (family.Count == 0)
					{
						for (i = 0; i < _nbVar && !r.isInstantiated(i); i++) { }
						if (i == _nbVar) throw new Exception("Should never be satisfied");
						family.Add(r, r.getLiteral(i));
                        Debug.WriteLineIf((VerboseLevel >= 1), family);
						break;
					}
					Clause s = family.getResolvent(r);

					if (s.isEmpty()) return;

					int k = -1;
					Clause c = new Clause(_nbVar);
					int j;
					// Finds the first member k such that the clauses up to k, each with its
					// literal freed, together are an instance of s; j is a variable of s not yet
					// covered before member k joined.
					do
					{
						k++;
						Debug.Assert(k < family.Count);
						j = s.notIn(c);
						Clause d = new Clause(family.getClause(k));

						d.deinstantiate(family.getLiteral(k).Index);
						c.unionWith(d);
					} while (!c.isAnInstanceOf(s));

					Debug.Assert(s.isInstantiated(j));

					family[k] = new Family.Member(s, s.getLiteral(j));


					// Later members stay only if they disagree with s on variable j, packed right
					// after k.
					for (int l = k + 1; l < family.Count; l++)
					{
						Clause t = family.getClause(l);
						if (t[j] != s[j])
						{
							k++;
							family[k] = family[l];
						}
					}
					k++;
					family.RemoveRange(k, family.Count - k);
					Debug.WriteLineIf((VerboseLevel >= 1), family);
					if (s[j] == r[j])
						break;
					newNode = newClauseFromFamily();

				}
			}
		}

		/// <summary>
		/// Extends u with oracle-chosen assignments until the oracle reports it dominated or it is
		/// fully fixed. It then tries to free the fixed variables, latest first, keeping each one
		/// free only while S stays dominated.
		/// </summary>
		void obstacle(Clause u, out Clause S)
		{
			Stack instantiatedVariables = new Stack();

			for (int i = 0; i < _nbVar; i++)
			{
				if (u.isInstantiated(i))
					instantiatedVariables.Push(i);
			}

			if (!_oracle.isDominated(u))
			{
				while (!u.isInstantiated())
				{
					int i = _oracle.Instantiate(u);
					if (_oracle.isDominated(u))
						break;
					instantiatedVariables.Push(i);
				}
			}
			S = new Clause(u);
			while (instantiatedVariables.Count > 0)
			{
				int i = (int)(instantiatedVariables.Pop());

				_oracle.TryToDeinstantiate(ref S, i);
			}
		}

		/// <summary>
		/// Union of the member clauses, each with its own literal flipped.
		/// </summary>
		Clause newClauseFromFamily()
		{
			Clause landmark = new Clause(_nbVar);

			foreach (Family.Member m in family)
			{
				Debug.Assert(m.clause.isInstantiated(m.literal.Index));
				landmark.unionWith(m.clause);
				landmark[m.literal.Index] = Clause.Not(landmark[m.literal.Index]);
			}
			return landmark;
		}

        public Clause InitialNode
		{
			get { return _initialU; }
			set
			{
				if (value.Size != _nbVar) throw new Exception("Bad initial node (wrong number of variables)");
				_initialU = value;
			}
		}
	}
}
