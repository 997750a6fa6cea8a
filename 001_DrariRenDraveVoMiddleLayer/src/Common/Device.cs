/*
 * Plain holder for a device's serial number, time zone and reboot time.
 */
using System;

namespace DrariRen.DraveVo.MiddleLayer.Common
{
  public class Device  
  {

    public string SerialNo;
    public string TimeZone;
    public string RebootTime;


    public Device()
    { }

  }
}
