// Stand-in for Outlook's interop assembly: a task, saved as a <task> element of its tasks folder in the
// store file. Outlook's "no date" is 1/1/4501.
using System;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Outlook
{
	public class TaskItem
	{
		private static readonly DateTime DtNone = new DateTime(4501, 1, 1);
		private MAPIFolder MFolder;
		private OlTaskStatus MStatus;

		internal TaskItem(MAPIFolder Folder, XElement El)
		{
			MFolder = Folder;
			DueDate = DateCompleted = DtNone;
			if (El == null)
				return;
			EntryID = (string)El.Attribute("entryId");
			Subject = (string)El.Attribute("subject");
			DueDate = (DateTime?)El.Attribute("dueDate") ?? DtNone;
			DateCompleted = (DateTime?)El.Attribute("dateCompleted") ?? DtNone;
			MStatus = (OlTaskStatus)Enum.Parse(typeof(OlTaskStatus), (string)El.Attribute("status"));
			LastModificationTime = (DateTime?)El.Attribute("modified") ?? DateTime.MinValue;
		}

		public string EntryID { get; private set; }
		public string Subject { get; set; }
		public DateTime DueDate { get; set; }
		public DateTime DateCompleted { get; set; }
		public DateTime LastModificationTime { get; private set; }

		/// <summary>
		/// As in Outlook, completing a task stamps DateCompleted with today; reopening it clears it.
		/// </summary>
		public OlTaskStatus Status
		{
			get { return MStatus; }
			set
			{
				if (value != MStatus)
					DateCompleted = value == OlTaskStatus.olTaskComplete ? DateTime.Today : DtNone;
				MStatus = value;
			}
		}

		public void Display()
		{
			MFolder.Display("task \"" + Subject + "\" due " + DueDate.ToString("d"));
		}

		public void Save()
		{
			LastModificationTime = DateTime.Now;
			XElement El = new XElement("task", new XAttribute("subject", Subject ?? ""), new XAttribute("status", Status));
			if (DueDate != DtNone)
				El.SetAttributeValue("dueDate", DueDate.ToString("s"));
			if (DateCompleted != DtNone)
				El.SetAttributeValue("dateCompleted", DateCompleted.ToString("s"));
			EntryID = MFolder.SaveItem(EntryID, El);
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
			TaskItem Dup = (TaskItem)MemberwiseClone();
			Dup.EntryID = null;
			return Dup;
		}
	}
}
