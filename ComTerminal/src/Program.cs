/*
 * Runs a frmTerminal window in the Windows Forms message loop until it closes.
 */
namespace ComTerminal
{
	internal static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new frmTerminal());
		}
	}
}
