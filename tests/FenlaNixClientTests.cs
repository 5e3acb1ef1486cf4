/*
 * Checks that Clear resets a behaviour-analysis rule's event type and cross direction to empty
 * strings and its alert flag to false after they were set.
 */
using FenlaNix.Client;
using Xunit;

namespace Tests
{
    public class FenlaNixClientTests
    {
        [Fact]
        public void ClearEmptiesARuleThatWasSet()
        {
            var rule = new BehaviorAnalysisProperty { strEventType = "linedetection", bAlerted = true, strCrossDirection = "left-right" };
            rule.Clear();
            Assert.Equal(string.Empty, rule.strEventType);
            Assert.False(rule.bAlerted);
            Assert.Equal(string.Empty, rule.strCrossDirection);
        }
    }
}
