namespace Calendar
{
    /// <summary>
    /// The product web site's pages that SyvorixCalendar.GoToWeb opens.
    /// </summary>
    public enum GoToWebPage
    {
        GtwPcalReg,
        GtwPcal,
        GtwSupport
    };
}
