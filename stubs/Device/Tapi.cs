// Stand-in for OpenNETCF.Tapi, the device's telephony API. The stand-in device has a phone line only
// while the environment variable DEVICE_IMEI is set; without it CreateLine throws, as on a PDA
// without a radio.
using System;

namespace OpenNETCF.Tapi
{
	public enum LINEMEDIAMODE { INTERACTIVEVOICE = 0x04 }

	public enum LINECALLPRIVILEGE { MONITOR = 0x02 }

	public class Tapi
	{
		public void Initialize()
		{
		}

		public Line CreateLine(int deviceID, LINEMEDIAMODE mediaMode, LINECALLPRIVILEGE privilege)
		{
			if (Environment.GetEnvironmentVariable("DEVICE_IMEI") == null)
				throw new InvalidOperationException("The device has no phone line.");
			Line line = new Line();
			line.hLine = new IntPtr(deviceID + 1);
			return line;
		}

		public void Shutdown()
		{
		}
	}

	public class Line : IDisposable
	{
		public IntPtr hLine;

		public void Dispose()
		{
			hLine = IntPtr.Zero;
		}
	}
}
