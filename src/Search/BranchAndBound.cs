/*
 * Searches depth first from the oracle's initial clause, stopping at null, dominated or fully
 * instantiated clauses and recursing into each branch.
 */
namespace Search
{
  public class BranchAndBound : Algo
  {
    public BranchAndBound (Oracle oracle) : base(oracle)
    {
    }

    public override void run ()
    {
      double w;
      solve(Oracle.getInitialClause(out w));
    }

    private void solve(Clause u)
    {
      if (u == null) return;
      if (Oracle.isDominated(u)) return;
      if (u.isInstantiated()) return;
      Clause[] child = Oracle.Branch(u);
      foreach(var v in child)
        solve(v);
    }
  }
}
