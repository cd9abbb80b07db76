// Stand-in for Outlook's interop assembly: the enumerations the calendar uses, with Outlook's values.
namespace Microsoft.Office.Interop.Outlook
{
	public enum OlDefaultFolders { olFolderCalendar = 9, olFolderTasks = 13 }

	public enum OlItemType { olAppointmentItem = 1, olTaskItem = 3 }

	public enum OlBusyStatus { olFree = 0, olBusy = 2 }

	public enum OlTaskStatus { olTaskNotStarted = 0, olTaskComplete = 2 }

	public delegate void ItemsEvents_ItemAddEventHandler(object Item);
	public delegate void ItemsEvents_ItemChangeEventHandler(object Item);
	public delegate void ItemsEvents_ItemRemoveEventHandler();
}
