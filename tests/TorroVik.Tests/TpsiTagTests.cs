/*
 * Checks that Tag comparison orders tags by number first and by value only on a tie, and that
 * equal pairs are equal.
 */
using Torvavel.Tpsi.Tags;
using Xunit;

namespace TorroVik.Tests
{
    public class TpsiTagTests
    {
        [Fact]
        public void TagsOrderByNumberFirstThenByValue()
        {
            Assert.True(new Tag<float>(1, 9f).CompareTo(new Tag<float>(2, 0f)) < 0);
            Assert.True(new Tag<float>(3, 1f).CompareTo(new Tag<float>(3, 2f)) < 0);
            Assert.Equal(new Tag<float>(3, 1f), new Tag<float>(3, 1f));
        }
    }
}
