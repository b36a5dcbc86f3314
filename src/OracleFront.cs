/*
 * Branches over partial fronts. The initial clause is a PartialFront that carries the supported
 * points of the oracle's front. Branch picks a variable on which the front's two extreme optima
 * disagree and builds the True and False children through PartialFront.NewDescendant. Subclasses
 * steer the choice by overriding EvaluateVariable, where lower scores win.
 */
using Search;

namespace Pareto
{
    class OracleFront : Oracle
    {
        public OracleFront(IBicriteriaProblem pb)
            : base(pb)
        {}

        public override Clause getInitialClause(out double record)
        {
            record = double.PositiveInfinity;
            return new PartialFront(NumberOfVariables, new Front(front.Supported));
        }

        /// <summary>
        /// With every score 0, the strict comparison in Branch picks the first variable where the
        /// optima disagree.
        /// </summary>
        protected virtual double EvaluateVariable(int i)
        {
            return 0;
        }

        public override Clause[] Branch(Clause u)
        {
            System.Diagnostics.Debug.Assert(!u.isInstantiated());
            System.Diagnostics.Debug.Assert(u.GetType() == typeof(PartialFront));
            PartialFront pf = (PartialFront)u;
            System.Diagnostics.Debug.Assert(pf.Front != null);
            Clause c1 = pf.Front.Optimum1.Clause;
            Clause c2 = pf.Front.Optimum2.Clause;
            // Free entries count as False, so a Free entry facing a False one is not a
            // disagreement.
            c1.setFreeVariablesTo(false);
            c2.setFreeVariablesTo(false);
            int best = -1;
            double bestValue = double.PositiveInfinity;
            for (int i = 0; i < problem.NumberOfVariables; i++)
            {
                if (c1[i] != c2[i])
                {
                    double value = EvaluateVariable(i);
                    if (value < bestValue)
                    {
                        best = i;
                        bestValue = value;
                    }
                }
            }
            // The optima agree everywhere, so fall back to the first Free variable of u, which the
            // first assertion says exists.
            if (best == -1)
            {
                do
                {
                    best++;
                } while (u[best] != Clause.BoolVar.Free);
            }
            Clause[] sons = new Clause[2];
            // Either son may be null when NewDescendant finds the fixed value infeasible.
            sons[0] = pf.NewDescendant(best, true);
            sons[1] = pf.NewDescendant(best, false);
            return sons;
        }
    }
}
