/*
 * Runs SyvorixCalendar as the program's main window.
 */
using System;
using System.Windows.Forms;

namespace Calendar
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new SyvorixCalendar());
        }
    }
}
