/*
 * Entry point that runs the main form until it closes.
 */
using System;
using System.Windows.Forms;

namespace CloudSMSBackup
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// The Compact Framework runs the message loop on an MTA thread.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            Application.Run(new frmMain());
        }
    }
}
