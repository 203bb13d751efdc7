/*
 * Starts the Windows Forms application with visual styles and TextRenderer-based text, then runs
 * the message loop on Mainform until it closes.
 */
using System;
using System.Windows.Forms;

namespace ZK2000_Armflash
{
    static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Mainform());
        }
    }
}
