/*
 * Checks that Insert and MergeWith keep fronts sorted with the first cost rising and the second
 * falling, and that both drop equal and dominated points. Small fronts are built with AddLast, and
 * Ok is checked after each change. It also checks that the weight GetFrontWeight derives from a
 * segment gives both ends the same weighted cost.
 */
using Pareto;
using Xunit;

namespace bispantree.Tests
{
    /// <summary>The rules of BaseFront that the fronts and the oracle rest on.</summary>
    public class ParetoTests
    {
        /// <summary>
        /// Values are read as (x, y) pairs and appended in the given order without checks, so
        /// callers must pass a front that is already sorted.
        /// </summary>
        static BaseFront<Point> FrontOf(params long[] values)
        {
            BaseFront<Point> front = new BaseFront<Point>();
            for (int i = 0; i < values.Length; i += 2)
                front.AddLast(new Point(values[i], values[i + 1]));
            return front;
        }

        [Fact]
        public void AnEmptyFrontIsOk()
        {
            Assert.True(new BaseFront<Point>().Ok);
        }

        [Fact]
        public void InsertKeepsTheFrontSortedAndDropsDominatedAndEqualPoints()
        {
            BaseFront<Point> front = FrontOf(2, 9, 5, 6, 8, 3);

            Assert.False(front.Insert(new Point(5, 6)));   // equal
            Assert.False(front.Insert(new Point(6, 7)));   // dominated by (5,6)
            Assert.False(front.Insert(new Point(9, 3)));   // dominated by the last point
            Assert.True(front.Insert(new Point(3, 7)));
            Assert.True(front.Insert(new Point(1, 8)));    // new first point, drops (2,9)
            Assert.True(front.Insert(new Point(10, 1)));

            Assert.Equal("(1,8)(3,7)(5,6)(8,3)(10,1)", front.ToString());
            Assert.True(front.Ok);
        }

        [Fact]
        public void MergeWithKeepsTheFrontSortedAndDropsDominatedAndEqualPoints()
        {
            BaseFront<Point> front = FrontOf(2, 9, 5, 6, 8, 3);

            // From (1,10)(3,9)(5,6)(6,4)(9,3), only (1,10) and (6,4) enter. (3,9) is dominated by
            // (2,9), (5,6) is equal, and (9,3) is dominated by (8,3).
            front.MergeWith(FrontOf(1, 10, 3, 9, 5, 6, 6, 4, 9, 3));

            Assert.Equal("(1,10)(2,9)(5,6)(6,4)(8,3)", front.ToString());
            Assert.True(front.Ok);
        }

        [Fact]
        public void FrontWeightMakesBothPointsOfTheSegmentCostTheSame()
        {
            BaseFront<Point> front = FrontOf(1, 5, 3, 1);

            // The weight comes from the first node, the segment from (1,5) to (3,1). It must lie
            // in 0..1, and the comparison below allows rounding at 9 decimal places.
            double weight = BaseFront<Point>.GetFrontWeight(front.First);

            Assert.InRange(weight, 0, 1);
            Assert.Equal(front.First.Value.Weighted(weight), front.Last.Value.Weighted(weight), 9);
        }
    }
}
