/*
 * Checks HistoryRecoder's per-key reading store. Readings are kept only for keys registered with
 * AddKey, up to the count given to the constructor, and the oldest are dropped first. Last returns
 * the newest reading. IsValid accepts a new reading only if it is within the limit of every kept
 * reading, and its out value is the newest reading, or 0 when there is none.
 */
using Virtual_Console.Model;
using Xunit;

namespace Tests
{
    /// <summary>
    /// HistoryRecoder's rules: the readings a power-supply panel keeps per channel and how a new
    /// reading is checked against them.
    /// </summary>
    public class HistoryRecoderTests
    {
        [Fact]
        public void AddrKeyHistory_KeepsOnlyTheLastMaxReadings()
        {
            // The constructor argument 3 caps the readings kept per key.
            HistoryRecoder<int> history = new HistoryRecoder<int>(3);
            history.AddKey(1);
            history.AddKeyHistory(1, 1.0);
            history.AddKeyHistory(1, 2.0);
            history.AddKeyHistory(1, 3.0);
            // This fourth reading drops 1.0, leaving 2.0, 3.0 and 4.0.
            history.AddKeyHistory(1, 4.0);

            double last;
            Assert.True(history.Last(1, out last));
            Assert.Equal(4.0, last);
            // 5.5 is 3.5 from the oldest kept reading (2); had 1 been kept it would be 4.5 away.
            Assert.True(history.IsValid(1, 5.5, 3.5, out last));
        }

        [Fact]
        public void UnregisteredKey_KeepsNothingAndIsNeverValid()
        {
            HistoryRecoder<string> history = new HistoryRecoder<string>(3);
            // "CH1" was never passed to AddKey, so this reading is discarded.
            history.AddKeyHistory("CH1", 1.0);

            double last;
            Assert.False(history.Last("CH1", out last));
            Assert.False(history.IsValid("CH1", 1.0, 10.0, out last));
            // An unknown key sets the out value to 0.
            Assert.Equal(0.0, last);
        }

        [Fact]
        public void EmptyHistory_HasNoLastButAcceptsAnyReading()
        {
            HistoryRecoder<int> history = new HistoryRecoder<int>(3);
            history.AddKey(2);

            double last;
            Assert.False(history.Last(2, out last));
            // With no kept readings, any value passes whatever the limit.
            Assert.True(history.IsValid(2, 1000.0, 0.1, out last));
            Assert.Equal(0.0, last);
        }

        [Fact]
        public void IsValid_FailsWhenAnyKeptReadingIsFurtherThanTheLimit()
        {
            HistoryRecoder<int> history = new HistoryRecoder<int>(3);
            history.AddKey(1);
            history.AddKeyHistory(1, 10.0);
            history.AddKeyHistory(1, 12.0);

            double last;
            // 14 is 4 from 10.0, which exceeds the limit of 3. It fails even though it is only 2
            // from 12.0, and last still reports 12.0.
            Assert.False(history.IsValid(1, 14.0, 3.0, out last));
            Assert.Equal(12.0, last);
            // 13 is exactly 3 from 10.0, so a difference equal to the limit passes.
            Assert.True(history.IsValid(1, 13.0, 3.0, out last));
        }

    }
}
