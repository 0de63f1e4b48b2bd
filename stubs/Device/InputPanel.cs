// Stand-in for Microsoft.WindowsCE.Forms.InputPanel, the device's soft keyboard. This machine has a
// real keyboard, so the stand-in only keeps whether the panel is shown.
using System.ComponentModel;

namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel : Component
	{
		public bool Enabled;
	}
}
