/*
 * Sets up visual styles and text rendering, then runs the Windows Forms message loop on a new Main
 * instance.
 */
using System;
using System.Windows.Forms;

namespace Configurator
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Main());
        }
    }
}
