/*
 * Plain holder for one device's names, connection address, connection type and class;
 * AppSetting.DevParams keeps the current one.
 */
using System;

namespace Virtual_Console {
  public class DeviceParams {
    public string DisplayName { get; set; }
    public string BuildInName { get; set; }
    public string ConnectAddr { get; set; }
    public string SaleWay { get; set; }
    public uci.COMType COMType { get; set; }
    public DeviceType Type { get; set; }
    public DeviceClassType DeviceClass { get; set; }
  }
}
