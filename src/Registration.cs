using System;
using System.Windows.Forms;

namespace Calendar
{
    /// <summary>
    /// The trial check. Nothing records a registered copy, so every copy runs as a trial: the first
    /// check stores its date, and once the trial's days have passed the app is disabled.
    /// </summary>
    public class Registration
    {
        private const int NTrialDays = 30;
        private SyvorixCalendar MPcal;

        public Registration(SyvorixCalendar Pcal)
        {
            MPcal = Pcal;
        }

        public void RegistrationCheck()
        {
            if (Settings.NGetOpt("TrialStart") == 0)
            {
                Settings.DttmSetOpt("TrialStart", DateTime.Now);
                return;
            }
            if ((DateTime.Now - Settings.DttmGetOpt("TrialStart")).TotalDays > NTrialDays)
            {
                MPcal.DisableApp();
                if (MessageBox.Show("The trial period of Syvorix Calendar has ended.  Would you like to register now?", "Trial Ended", MessageBoxButtons.OKCancel) == DialogResult.OK)
                {
                    MPcal.GoToWeb(GoToWebPage.GtwPcalReg);
                }
            }
        }
    }
}
