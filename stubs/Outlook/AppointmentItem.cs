// Stand-in for Outlook's interop assembly: an appointment, saved as an <appointment> element of its
// calendar folder in the store file.
using System;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Outlook
{
	public class AppointmentItem
	{
		private MAPIFolder MFolder;
		private DateTime MStart;

		internal AppointmentItem(MAPIFolder Folder, XElement El)
		{
			MFolder = Folder;
			if (El == null)
			{
				MStart = DateTime.Today;
				End = MStart.AddMinutes(30);
				BusyStatus = OlBusyStatus.olBusy;
				ReminderSet = true;
				return;
			}
			EntryID = (string)El.Attribute("entryId");
			Subject = (string)El.Attribute("subject");
			MStart = (DateTime)El.Attribute("start");
			End = (DateTime)El.Attribute("end");
			AllDayEvent = (bool)El.Attribute("allDay");
			BusyStatus = (OlBusyStatus)Enum.Parse(typeof(OlBusyStatus), (string)El.Attribute("busyStatus"));
			ReminderSet = (bool)El.Attribute("reminder");
			LastModificationTime = (DateTime?)El.Attribute("modified") ?? DateTime.MinValue;
		}

		public string EntryID { get; private set; }
		public string Subject { get; set; }
		public DateTime End { get; set; }
		public bool AllDayEvent { get; set; }
		public OlBusyStatus BusyStatus { get; set; }
		public bool ReminderSet { get; set; }
		public DateTime LastModificationTime { get; private set; }

		/// <summary>
		/// As in Outlook, a new start moves the end by the same span, keeping the duration.
		/// </summary>
		public DateTime Start
		{
			get { return MStart; }
			set { End += value - MStart; MStart = value; }
		}

		public void Display()
		{
			MFolder.Display("appointment \"" + Subject + "\" on " + Start.ToString("g"));
		}

		public void Save()
		{
			LastModificationTime = DateTime.Now;
			EntryID = MFolder.SaveItem(EntryID, new XElement("appointment",
				new XAttribute("subject", Subject ?? ""), new XAttribute("start", Start.ToString("s")), new XAttribute("end", End.ToString("s")),
				new XAttribute("allDay", AllDayEvent), new XAttribute("busyStatus", BusyStatus), new XAttribute("reminder", ReminderSet)));
		}

		public void Delete()
		{
			MFolder.DeleteItem(EntryID);
		}

		/// <summary>
		/// An unsaved duplicate: saving it adds a new item.
		/// </summary>
		public object Copy()
		{
			AppointmentItem Dup = (AppointmentItem)MemberwiseClone();
			Dup.EntryID = null;
			return Dup;
		}
	}
}
