using VisaService;
using Xunit;

namespace Tests
{
    /// <summary>
    /// VisaService and VisaHelper (002) over the VISA stand-in (stubs/visa).
    /// </summary>
    public class VisaHelperTests
    {
        private const string GoodAddress = "USB0::0x1234::0x5678::VISATEST01::INSTR";

        [Fact]
        public void VisaProbe_GoodAddressGivesHelper_BadAddressGivesNull()
        {
            VisaService.VisaService service = new VisaService.VisaService();

            Assert.NotNull(service.AddVisaHelper(GoodAddress));
            Assert.Null(service.AddVisaHelper("not a visa address"));

            service.DestoryVisaHelper(GoodAddress);
        }

        [Fact]
        public void WrittenCommand_IsReadBack()
        {
            VisaService.VisaService service = new VisaService.VisaService();
            VisaHelper helper = service.AddVisaHelper(GoodAddress);

            Assert.True(helper.Write(":SOUR1:FREQ 2500") >= 0);
            Assert.Equal("2500", helper.Query(":SOUR1:FREQ?"));

            service.DestoryVisaHelper(GoodAddress);
        }
    }
}
