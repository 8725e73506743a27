using System;
using Virtual_Console.View;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The timer table the UTP3305S panel fills from ":TIMEr:PARAmeter? 1,10" and indexes with the
    /// status word's bits.
    /// </summary>
    public class PowerSupplyTests
    {
        [Fact]
        public void TimerItemViewModel_HasTenRowsInOrder_AndListsIndexedByStatusBits()
        {
            TimerItemViewModel vm = new TimerItemViewModel();

            // The sync drops a reply whose row count differs, and row n is sent as index n.
            Assert.Equal(10, vm._timerdata.Count);
            for (int i = 0; i < 10; i++)
            {
                Assert.Equal(i + 1, vm._timerdata[i].Index);
                Assert.True(vm._timerdata[i].IsChecked);
                Assert.True(vm._timerdata[i].CurrentIsEnabled);
            }
            Assert.Equal(1, vm.RangMin);
            Assert.Equal(10, vm.RangMax);

            // A timer bit of 0 or 1 and the two-bit instrument field pick entries by position.
            Assert.Equal("OFF", vm.LocationSource_SW[0].Info);
            Assert.Equal("1", vm.LocationSource_SW[1].Code);
            Assert.Equal("CH3", vm.LocationSource_CHSel[2].Code);
            Assert.Equal(new[] { "OFF", "LAST" }, new[] { vm.LocationSource_EndState[0].Code, vm.LocationSource_EndState[1].Code });
        }
    }
}
