/*
 * Starts the Windows Forms message loop with the game window on a single-threaded apartment
 * thread.
 */
namespace Moss
{
    using System;
    using System.Windows.Forms;

    static class Program
    {
        [STAThread]
		private static void Main()
		{
            Application.EnableVisualStyles();
            Application.Run(new NorsaRenForm());
        }
    }
}
