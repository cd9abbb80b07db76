// Stand-in for Outlook's interop assembly: the store, one XML file a person can read and edit, and its
// folders. The file's path comes from the environment variable OUTLOOK_STORE; a missing file starts as
// an empty Calendar and Tasks folder. The file's root is the default store; a <store> element inside it
// is a further store, as an opened data file is in Outlook. Saving or deleting an item writes the file
// and raises the item events on the folder's live Items collections.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Outlook
{
	internal class Store
	{
		internal string MStrPath;
		private XDocument MDoc;
		internal string StoreID;
		internal List<MAPIFolder> Folders;
		internal List<Store> Stores;

		internal Store(string StrPath)
		{
			MStrPath = StrPath;
			if (!string.IsNullOrEmpty(StrPath) && File.Exists(StrPath))
				MDoc = XDocument.Load(StrPath);
			else
				MDoc = new XDocument(new XElement("store", new XAttribute("storeId", NewID()),
					NewFolder("Calendar", OlItemType.olAppointmentItem), NewFolder("Tasks", OlItemType.olTaskItem)));
			Open(MDoc.Root);
			Stores = new[] { this }.Concat(MDoc.Root.Elements("store").Select(E => new Store(this, E))).ToList();
		}

		/// <summary>
		/// A further store, kept in the default store's file.
		/// </summary>
		private Store(Store StoreDefault, XElement El)
		{
			MStrPath = StoreDefault.MStrPath;
			MDoc = StoreDefault.MDoc;
			Open(El);
		}

		private void Open(XElement El)
		{
			StoreID = (string)El.Attribute("storeId");
			Folders = El.Elements("folder").Select(E => new MAPIFolder(this, E)).ToList();
		}

		internal static string NewID()
		{
			return Guid.NewGuid().ToString("N").ToUpperInvariant();
		}

		private static XElement NewFolder(string StrName, OlItemType Type)
		{
			return new XElement("folder", new XAttribute("name", StrName), new XAttribute("entryId", NewID()), new XAttribute("type", Type));
		}

		internal void Save()
		{
			if (!string.IsNullOrEmpty(MStrPath))
				MDoc.Save(MStrPath);
		}
	}

	public class MAPIFolder
	{
		private Store MStore;
		private XElement MEl;
		private List<WeakReference> MListLiveItems = new List<WeakReference>();

		internal MAPIFolder(Store StoreOf, XElement El)
		{
			MStore = StoreOf;
			MEl = El;
		}

		public string Name { get { return (string)MEl.Attribute("name"); } }
		public string EntryID { get { return (string)MEl.Attribute("entryId"); } }
		public string StoreID { get { return MStore.StoreID; } }
		public OlItemType DefaultItemType { get { return (OlItemType)Enum.Parse(typeof(OlItemType), (string)MEl.Attribute("type")); } }

		public Items Items
		{
			get { return NewItems(MEl.Elements().Select(ItemFromXml)); }
		}

		public void Display()
		{
			Application.SExplorer = new Explorer();
			Console.WriteLine("Outlook: explorer shows folder " + Name);
		}

		internal Items NewItems(IEnumerable<object> Items)
		{
			Items ItemsNew = new Items(this, Items.ToList());
			MListLiveItems.Add(new WeakReference(ItemsNew));
			return ItemsNew;
		}

		internal object FindItem(string StrEntryID)
		{
			XElement El = MEl.Elements().FirstOrDefault(E => (string)E.Attribute("entryId") == StrEntryID);
			return El == null ? null : ItemFromXml(El);
		}

		internal object NewItem(OlItemType Type)
		{
			return Type == OlItemType.olTaskItem ? (object)new TaskItem(this, null) : new AppointmentItem(this, null);
		}

		internal void Display(string StrItem)
		{
			Application.SInspector = new Inspector(StrItem);
			Console.WriteLine("Outlook: opened " + StrItem);
		}

		/// <summary>
		/// Writes the item's element, new or replacing the saved one, and returns the entry ID.
		/// </summary>
		internal string SaveItem(string StrEntryID, XElement ElItem)
		{
			bool BNew = StrEntryID == null;
			if (BNew)
				StrEntryID = Store.NewID();
			ElItem.SetAttributeValue("entryId", StrEntryID);
			ElItem.SetAttributeValue("modified", DateTime.Now.ToString("s"));
			if (BNew)
				MEl.Add(ElItem);
			else
				MEl.Elements().First(E => (string)E.Attribute("entryId") == StrEntryID).ReplaceWith(ElItem);
			MStore.Save();
			foreach (Items ItemsLive in LiveItems())
				ItemsLive.Raise(BNew, ItemFromXml(ElItem));
			return StrEntryID;
		}

		internal void DeleteItem(string StrEntryID)
		{
			MEl.Elements().First(E => (string)E.Attribute("entryId") == StrEntryID).Remove();
			MStore.Save();
			foreach (Items ItemsLive in LiveItems())
				ItemsLive.RaiseRemove();
		}

		private List<Items> LiveItems()
		{
			MListLiveItems.RemoveAll(W => !W.IsAlive);
			return MListLiveItems.Select(W => W.Target as Items).Where(I => I != null).ToList();
		}

		private object ItemFromXml(XElement El)
		{
			return El.Name == "task" ? (object)new TaskItem(this, El) : new AppointmentItem(this, El);
		}
	}
}
