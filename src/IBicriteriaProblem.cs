using Search;

namespace Pareto
{
    public interface IBicriteriaProblem
    {
		Solution ComputeWeightedCost(double weight);
        // round to 0 and then round to 1 ==> weakly supported
        // round to 1 and then round to 0 ==> supported

        IBicriteriaProblem Clone(Clause u);
        /// <summary>
        /// The shown implementation returns null when fixing that variable makes the clause
        /// infeasible, and callers test for null.
        /// </summary>
        IBicriteriaProblem Clone(Clause u, int index, bool value);

        int NumberOfVariables { get; }

        Neighborhood Neighborhood { get; }

        bool Verbose { get; }
        bool BatchMode { get; }
    }
}
