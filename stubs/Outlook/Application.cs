// Stand-in for Outlook's interop assembly: the application, its MAPI namespace, and the explorer and
// inspector windows, which here are a line on standard output. The store is one XML file (Store.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Microsoft.Office.Interop.Outlook
{
	public class Application
	{
		internal static Explorer SExplorer;
		internal static Inspector SInspector;
		private NameSpace MNs;

		private static Store SStore;

		/// <summary>
		/// As with Outlook's one running instance, every Application of the process shares one store,
		/// loaded again only when OUTLOOK_STORE names another file.
		/// </summary>
		public Application()
		{
			string StrPath = Environment.GetEnvironmentVariable("OUTLOOK_STORE");
			if (SStore == null || SStore.MStrPath != StrPath)
				SStore = new Store(StrPath);
			MNs = new NameSpace(SStore);
		}

		public NameSpace GetNamespace(string Type)
		{
			return MNs;
		}

		public Explorer ActiveExplorer()
		{
			return SExplorer;
		}

		public Inspector ActiveInspector()
		{
			return SInspector;
		}
	}

	public class Explorer
	{
	}

	public class Inspector
	{
		private string MStrItem;

		internal Inspector(string StrItem)
		{
			MStrItem = StrItem;
		}

		public void Activate()
		{
			Console.WriteLine("Outlook: inspector in front: " + MStrItem);
		}
	}

	public class NameSpace
	{
		private Store MStore;

		internal NameSpace(Store StoreOpen)
		{
			MStore = StoreOpen;
		}

		public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
		{
			OlItemType Type = FolderType == OlDefaultFolders.olFolderCalendar ? OlItemType.olAppointmentItem : OlItemType.olTaskItem;
			return MStore.Folders.First(F => F.DefaultItemType == Type);
		}

		public MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore)
		{
			MAPIFolder Fold = StoreOf(EntryIDStore).Folders.FirstOrDefault(F => F.EntryID == EntryIDFolder);
			if (Fold == null)
				throw new COMException("The folder " + EntryIDFolder + " is not in the store.", unchecked((int)0x8004010F));
			return Fold;
		}

		/// <summary>
		/// A null or empty store ID means the default store, and only that store is searched.
		/// </summary>
		public object GetItemFromID(string EntryIDItem, object EntryIDStore)
		{
			foreach (MAPIFolder Fold in StoreOf(EntryIDStore).Folders)
			{
				object Item = Fold.FindItem(EntryIDItem);
				if (Item != null)
					return Item;
			}
			throw new COMException("The item " + EntryIDItem + " is not in the store.", unchecked((int)0x8004010F));
		}

		public MAPIFolder PickFolder()
		{
			using (Form FormPick = new Form())
			{
				ListBox ListFolders = new ListBox();
				Button ButtonOk = new Button();
				Button ButtonCancel = new Button();
				ListFolders.Dock = DockStyle.Fill;
				List<MAPIFolder> Folders = MStore.Stores.SelectMany(S => S.Folders).ToList();
				ListFolders.Items.AddRange(Folders.Select(F => (object)F.Name).ToArray());
				ButtonOk.Text = "OK";
				ButtonOk.DialogResult = DialogResult.OK;
				ButtonOk.Dock = DockStyle.Bottom;
				ButtonCancel.Text = "Cancel";
				ButtonCancel.DialogResult = DialogResult.Cancel;
				ButtonCancel.Dock = DockStyle.Bottom;
				FormPick.Text = "Select Folder";
				FormPick.Controls.AddRange(new Control[] { ListFolders, ButtonOk, ButtonCancel });
				FormPick.AcceptButton = ButtonOk;
				FormPick.CancelButton = ButtonCancel;
				if (FormPick.ShowDialog() != DialogResult.OK || ListFolders.SelectedIndex < 0)
					return null;
				return Folders[ListFolders.SelectedIndex];
			}
		}

		private Store StoreOf(object EntryIDStore)
		{
			string StrStore = EntryIDStore as string;
			if (string.IsNullOrEmpty(StrStore))
				return MStore;
			Store StoreFound = MStore.Stores.FirstOrDefault(S => S.StoreID == StrStore);
			if (StoreFound == null)
				throw new COMException("The store " + StrStore + " is not open.", unchecked((int)0x8004010F));
			return StoreFound;
		}
	}
}
