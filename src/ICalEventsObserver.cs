namespace Calendar
{
    /// <summary>
    /// Told by SyvorixCalendar when it opens an item in Outlook.
    /// </summary>
    public interface ICalEventsObserver
    {
        void OnOpeningItem();
    }
}
