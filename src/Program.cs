using System;
using System.Windows.Forms;

namespace RegisterWindowBuilder
{
    static class Program
    {
        /// <summary>
        /// Starts the main window; a register map named as the one argument is opened once it
        /// shows.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            RegWin main = new RegWin();
            if (args.Length == 1)
            {
                main.Shown += delegate { main.OpenRegisterMap(args[0]); };
            }
            Application.Run(main);
        }
    }
}
