// Stand-in for the Pocket PC's soft keyboard panel (Microsoft.WindowsCE.Forms.InputPanel).
// The desktop has no soft keyboard: Enabled only keeps the value it is given.
namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel
	{
		public bool Enabled { get; set; }
	}
}
