/*
 * Starts the client, running KlientFenster as the main window until it closes.
 */
using System;
using System.Windows.Forms;

namespace BriviZo
    {
    static class Program
        {
        [STAThread]
        static void Main()
            {
            Application.EnableVisualStyles();
            Application.Run(new KlientFenster());
            }
        }
    }
