/*
 * An ordered list of members, each a clause paired with a literal whose variable that clause
 * fixes. getResolvent walks the members from last to first. Whenever the running result still
 * fixes a member's variable, it resolves the result with that member's clause on the variable.
 */
using System;
using System.Collections;

using System.Diagnostics;

namespace Search
{
	class Family : ArrayList
	{

		public Family() {}

		public int Add(Clause c, Literal l)
		{
			return Add(new Member(c,l));
		}

		public Clause getResolvent(Clause s)
		{
			Clause result = new Clause(s);

			for (int i = this.Count-1; i >= 0 ; i--)
			{
				Member t = (Member) (this[i]);
				if (result.isInstantiated(t.literal.Index))
				{
                    Debug.Assert(t.literal.Value || result[t.literal.Index] == Clause.BoolVar.True);
					result.resolveWith(t.clause, t.literal.Index);
				}
			}
			return result;
		}

		public bool isPathLike()
		{
			return true;
		}

		public Clause getClause(int index)
		{
			return ((Member)(this[index])).clause;
		}
		public Literal getLiteral(int index)
		{
			return ((Member)(this[index])).literal;
		}

		public override String ToString()
		{
			String s = "{";
			foreach(Member m in this)
			{
				s += m.ToString();
			}
			s += '}';
			return s;
		}

		public class Member
		{
			public Clause clause;
			public Literal literal;

			public Member(Clause c, Literal l)
			{
				// The clause must fix the literal's variable; newClauseFromFamily relies on this
				// when flipping it.
				Debug.Assert(c.isInstantiated(l.Index));
				clause = c;
				literal = l;
			}
			public override String ToString()
			{
				return "{" + clause.ToString() + "," + literal.ToString() + "}";
			}
		}
	}
}
