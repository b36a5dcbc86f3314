/*
 * Runs ResolutionSearch and BranchAndBound over a small CNF oracle that records each complete
 * model it reaches. It also checks Clause operations: resolution, instances, subsumption by a
 * Family, filling free variables and removing variables. Clause strings list each set variable as
 * +i or -i by index and leave out free ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Search;
using Xunit;

namespace bispantree.Tests
{
    /// <summary>The search algorithms over an oracle that a caller writes, and the clause rules they rest on.</summary>
    public class SearchTests
    {
        /// <summary>Counts the models of (x0 | x1) &amp; (!x1 | x2) &amp; (!x0 | !x3): 5 of the 16 assignments.</summary>
        class CnfOracle : Oracle
        {
            /// <summary>
            /// Literals are 1-based variable numbers, negative when negated; variable k is clause
            /// position k-1.
            /// </summary>
            static readonly int[][] Formula = { new[] { 1, 2 }, new[] { -2, 3 }, new[] { -1, -4 } };
            public readonly List<string> Models = new List<string>();

            public override int NumberOfVariables { get { return 4; } }

            public override bool isDominated(Clause u)
            {
                // A formula clause is broken when every one of its literals is set against it,
                // meaning a positive literal at False or a negative one at True. Any broken clause
                // prunes the assignment.
                if (Formula.Any(clause => clause.All(l => u[Math.Abs(l) - 1] == (l > 0 ? Clause.False : Clause.True))))
                    return true;
                // A partial assignment that breaks no clause is not dominated, so the search keeps
                // branching.
                if (!u.isInstantiated())
                    return false;
                // A complete assignment that reaches here satisfies the formula; it is recorded
                // and reported as dominated so the search moves past it.
                Models.Add(u.ToString());
                return true;
            }
        }

        [Fact]
        public void ResolutionSearchAndBranchAndBoundFindEveryModelOnce()
        {
            CnfOracle rs = new CnfOracle(), bb = new CnfOracle();
            new ResolutionSearch(rs).run();
            new BranchAndBound(bb).run();

            // The distinct count equals the total, so ResolutionSearch reaches no model twice;
            // branch and bound must find the same set.
            Assert.Equal(5, rs.Models.Distinct().Count());
            Assert.Equal(5, rs.Models.Count);
            Assert.Equal(rs.Models.OrderBy(m => m), bb.Models.OrderBy(m => m));
        }

        static Clause ClauseOf(params Clause.BoolVar[] bits)
        {
            Clause c = new Clause(bits.Length);
            for (int i = 0; i < bits.Length; i++)
                c[i] = bits[i];
            return c;
        }

        [Fact]
        public void ResolveInstanceAndFillFollowTheLiterals()
        {
            Clause a = ClauseOf(Clause.True, Clause.Free, Clause.False, Clause.Free);
            // Resolving on variable 0, where a has +0 and the other clause has -0, drops variable
            // 0 and keeps +1 and -2, giving [+1-2].
            a.resolveWith(ClauseOf(Clause.False, Clause.True, Clause.Free, Clause.Free), 0);
            Assert.Equal("[+1-2]", a.ToString());

            // An instance must agree with every set literal of a; the second clause fails because
            // it has -1 where a has +1.
            Assert.True(ClauseOf(Clause.True, Clause.True, Clause.False, Clause.False).isAnInstanceOf(a));
            Assert.False(ClauseOf(Clause.True, Clause.False, Clause.False, Clause.False).isAnInstanceOf(a));

            Family f = new Family();
            f.Add(ClauseOf(Clause.True, Clause.Free), new Literal(0, true));
            Assert.True(ClauseOf(Clause.False, Clause.True).isSubsumedBy(f));
            Assert.False(new Clause(2).isSubsumedBy(f));

            // The free positions 0 and 3 become True, turning [+1-2] into [+0+1-2+3] with no free
            // variable left.
            a.setFreeVariablesTo(true);
            Assert.Equal("[+0+1-2+3]", a.ToString());
            Assert.True(a.isInstantiated());
        }

        [Fact]
        public void RemoveVariablesShiftsTheKeptOnesDown()
        {
            Clause c = ClauseOf(Clause.True, Clause.False, Clause.Free, Clause.True, Clause.False);
            // Positions 1 and 3, True in the mask, are removed whatever their value. The kept
            // positions 0, 2 and 4 become 0, 1 and 2, so +0, free, -4 reads [+0-2].
            c.RemoveVariables(ClauseOf(Clause.Free, Clause.True, Clause.Free, Clause.True, Clause.Free));

            Assert.Equal(3, c.Size);
            Assert.Equal("[+0-2]", c.ToString());
            c[1] = Clause.True;
            Assert.True(c.isInstantiated());

            // A False entry in the mask removes nothing here, so the clause stays [+0+1-2].
            c.RemoveVariables(ClauseOf(Clause.False, Clause.Free, Clause.Free));
            Assert.Equal("[+0+1-2]", c.ToString());
        }
    }
}
