/*
 * Holds one timestamp that starts at construction-time local time and can be read or replaced.
 */
namespace CaptureDevice
{
  using System;

  class PanTimer
  {
    private DateTime dt;

    public PanTimer()
    {
      // DateTime.Now gives local time, not UTC.
      dt = DateTime.Now;
    }

    public DateTime PanTime
    {
      get
      {
        return dt;
      }
      set
      {
        dt = value;
      }
    }
  }
}
