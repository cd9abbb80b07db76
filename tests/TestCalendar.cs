using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using Application = System.Windows.Forms.Application;
using OutlookApp = Microsoft.Office.Interop.Outlook.Application;

namespace Calendar.Tests
{
	/// <summary>
	/// The calendar as Program.Main starts it, on a store file the test writes, with its protected
	/// members reachable; and helpers that act as a person at the screen.
	/// </summary>
	public class TestCalendar : SyvorixCalendar
	{
		public static readonly DateTime DtToday = DateTime.Today;
		public static readonly StringWriter SOut = new StringWriter();
		public static string SStrStore;
		private static Timer STimerAnswer;

		static TestCalendar()
		{
			Console.SetOut(SOut);
		}

		/// <summary>
		/// Writes a store with the folders Calendar and Tasks, and a second store with the folder Family
		/// (one appointment "Family dinner" today), and with no saved settings; the explorer is opened
		/// first unless asked not to.
		/// </summary>
		public static TestCalendar Start(string StrCal, string StrTasks, bool BExplorerOpen = true)
		{
			SStrStore = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
			File.WriteAllText(SStrStore, "<store storeId='S1'>" +
				"<folder name='Calendar' entryId='FCAL' type='olAppointmentItem'>" + StrCal + "</folder>" +
				"<folder name='Tasks' entryId='FTASKS' type='olTaskItem'>" + StrTasks + "</folder>" +
				"<store storeId='S2'><folder name='Family' entryId='FFAM' type='olAppointmentItem'>" + Appt("F1", "Family dinner", DtToday.AddHours(19)) + "</folder></store></store>");
			Environment.SetEnvironmentVariable("OUTLOOK_STORE", SStrStore);
			Registry.CurrentUser.DeleteSubKeyTree("Software\\Syvorix", false);
			typeof(OutlookApp).GetField("SExplorer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
			if (BExplorerOpen)
				new OutlookApp().GetNamespace("MAPI").GetDefaultFolder(OlDefaultFolders.olFolderCalendar).Display();
			return Started();
		}

		/// <summary>
		/// Starts a calendar on the current store and settings, through both phases of InitOutlook.
		/// </summary>
		public static TestCalendar Started()
		{
			TestCalendar Cal = new TestCalendar();
			Cal.Show();
			Cal.InitOutlook();
			Cal.InitOutlook();
			Pump(300);
			return Cal;
		}

		public static string Appt(string StrId, string StrSubject, DateTime DtStart, bool BAllDayFree = false)
		{
			return "<appointment entryId='" + StrId + "' subject='" + StrSubject + "' start='" + DtStart.ToString("s") + "' end='" + DtStart.AddHours(1).ToString("s") +
				"' allDay='" + (BAllDayFree ? "true" : "false") + "' busyStatus='" + (BAllDayFree ? "olFree" : "olBusy") + "' reminder='false' />";
		}

		public static string Task(string StrId, string StrSubject, DateTime DtDue, DateTime? DtCompleted = null)
		{
			return "<task entryId='" + StrId + "' subject='" + StrSubject + "' dueDate='" + DtDue.ToString("s") + "' status='" +
				(DtCompleted == null ? "olTaskNotStarted'" : "olTaskComplete' dateCompleted='" + DtCompleted.Value.ToString("s") + "'") + " />";
		}

		public static void Pump(int NMillis)
		{
			DateTime DtEnd = DateTime.Now.AddMilliseconds(NMillis);
			while (DateTime.Now < DtEnd)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		/// <summary>
		/// Answers the next modal dialogs in turn, as a person would: a button by its text, or the folder
		/// picker by a folder's name and OK. The captions seen are collected in the list returned.
		/// Answers left from before are dropped.
		/// </summary>
		public static List<string> Answer(params string[] StrAnswers)
		{
			List<string> ListSeen = new List<string>();
			Queue<string> QueueAnswers = new Queue<string>(StrAnswers);
			if (STimerAnswer != null)
				STimerAnswer.Stop();
			Timer TimerAnswer = STimerAnswer = new Timer();
			Form FormLast = null;
			TimerAnswer.Interval = 150;
			TimerAnswer.Tick += (s, e) =>
			{
				Form FormTop = Application.OpenForms.Cast<Form>().LastOrDefault(F => F.Modal && F.Visible);
				if (QueueAnswers.Count == 0)
					TimerAnswer.Stop();
				if (FormTop == null || FormTop == FormLast || QueueAnswers.Count == 0)
					return;
				FormLast = FormTop;
				string StrAnswer = QueueAnswers.Dequeue();
				ListSeen.Add(FormTop.Text);
				ListBox ListFolders = FormTop.Controls.OfType<ListBox>().FirstOrDefault();
				if (ListFolders != null)
				{
					ListFolders.SelectedItem = StrAnswer;
					StrAnswer = "OK";
				}
				// Clicked after the tick returns, so the timer can answer a dialog the click opens.
				FormTop.BeginInvoke(new Action(FormTop.Controls.OfType<Button>().First(B => B.Text == StrAnswer).PerformClick));
			};
			TimerAnswer.Start();
			return ListSeen;
		}

		public static string StoreText()
		{
			return File.ReadAllText(SStrStore);
		}

		/// <summary>
		/// The item controls of the grid (day labels have no name).
		/// </summary>
		public List<Control> Items()
		{
			return tableLayoutPanelCal.Controls.OfType<Panel>().SelectMany(P => P.Controls.OfType<FlowLayoutPanel>())
				.SelectMany(F => F.Controls.Cast<Control>()).Where(C => C.Name != "").ToList();
		}

		public Control Item(string StrTextPart)
		{
			return Items().Single(C => C.Text.Contains(StrTextPart));
		}

		public FlowLayoutPanel Cell(DateTime Dt)
		{
			int NDays = (Dt.Date - MDtGridStart).Days;
			return (FlowLayoutPanel)tableLayoutPanelCal.GetControlFromPosition(NDays % 7, NDays / 7 + 1).Controls.OfType<FlowLayoutPanel>().Single();
		}

		public string Month { get { return labelMonthAndYear.Text; } }
		public DateTime GridStart { get { return MDtGridStart; } }
		public bool Disabled { get { return MBDisabled; } }
		public Button NextMonth { get { return buttonNextMonth; } }
		public Button LastMonth { get { return buttonLastMonth; } }
		public Button YearUp { get { return buttonYearUp; } }
		public Button YearDown { get { return buttonYearDown; } }
		public ExpandoDayForm Expando { get { return MFormExpandoDay; } }

		public void Go(DateTime Dt)
		{
			GoToDate(Dt);
		}

		public void AllowVersionCheck()
		{
			MBDidVersionCheck = false;
		}

		public void Drop(string StrEntryId, DateTime DtTo, DragDropEffects Effect)
		{
			DataObject Dob = new DataObject();
			Dob.SetData("SyvorixOutlookItem", StrEntryId);
			pnlCell_DragDrop(Cell(DtTo), new DragEventArgs(Dob, 0, 0, 0, DragDropEffects.Copy | DragDropEffects.Move, Effect));
		}

		public void DoubleClickCell(DateTime Dt)
		{
			pnlCell_MouseDoubleClick(Cell(Dt), null);
		}

		/// <summary>
		/// Opens the cell's context menu on a control, as a right-click does (Mono marks the source
		/// control first), and clicks the entry with that text.
		/// </summary>
		public void Menu(Control CtrlOn, string StrEntry)
		{
			var SetSource = typeof(ContextMenuStrip).GetMethod("SetSourceControl", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			if (SetSource != null)
				SetSource.Invoke(contextMenuStripAddNew, new object[] { CtrlOn });
			contextMenuStripAddNew.Show(CtrlOn, new System.Drawing.Point(2, 2));
			Pump(100);
			contextMenuStripAddNew.Items.OfType<ToolStripMenuItem>().Single(T => T.Text == StrEntry).PerformClick();
			contextMenuStripAddNew.Close();
			Pump(200);
		}
	}
}
