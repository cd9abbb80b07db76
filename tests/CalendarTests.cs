/*
 * Tests a calendar window started on a fresh XML store file written for each test, checking the
 * month grid, navigation, item actions, settings kept across starts, the version check, the trial
 * and the log. Each test opens a calendar with Start, or with Started to reuse the current store
 * and registry key, inside a using block. Modal dialogs are answered by the Answer timer, which
 * must be armed before the call that raises them. Parallel runs are off because tests share the
 * console writer SOut, the store path, the Syvorix registry key and the single answer timer.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using Xunit;
using OutlookApp = Microsoft.Office.Interop.Outlook.Application;
using static Calendar.Tests.TestCalendar;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Calendar.Tests
{
	public class CalendarTests
	{
		/// <summary>
		/// The 1st of the month after today's; AddMonths carries a December into January of the
		/// next year.
		/// </summary>
		static readonly DateTime DtNextMonth = new DateTime(DtToday.Year, DtToday.Month, 1).AddMonths(1);

		/// <summary>
		/// xUnit builds a new instance per test, so calling Answer with nothing stops any timer
		/// left by the previous test before its answers can click this test's dialogs.
		/// </summary>
		public CalendarTests()
		{
			Answer();
		}

		[Fact]
		public void StartOffersOutlookThenFillsTheMonth()
		{
			// Armed before Start because the prompt is modal and appears during startup when no
			// explorer is open.
			var Seen = Answer("OK");
			using (var Cal = Start(Appt("A1", "Standup", DtToday.AddHours(9)), "", false))
			{
				Assert.Equal(new[] { "Open Outlook?" }, Seen);
				Assert.NotNull(new OutlookApp().ActiveExplorer());
				Assert.Equal(DtToday.ToString("MMMM yyyy"), Cal.Month);
				Assert.Contains(Cal.Item("Standup"), Cal.Cell(DtToday).Controls.Cast<Control>());
			}
		}

		[Fact]
		public void ShowsAppointmentsNotesAndTasksWhereTheyBelong()
		{
			DateTime DtLater = DtToday.AddDays(1);
			// The 1st of the month, moved back to its grid start, plus 41 gives the last of the 42
			// cells. If the 1st is a Wednesday, the grid starts 3 days earlier on a Sunday, and
			// the last cell falls on a Saturday.
			DateTime DtGridEnd = GridStartOf(DtToday.AddDays(1 - DtToday.Day)).AddDays(41);
			using (var Cal = Start(Appt("A1", "Meeting", DtLater.AddHours(9)) + Appt("A2", "Holiday", DtLater, true) + Appt("A3", "Elsewhere", DtToday.AddMonths(3)) + Appt("A4", "Last day", DtGridEnd.AddHours(10)),
				Task("T1", "Overdue", DtToday.AddDays(-3)) + Task("T2", "Done", DtToday.AddDays(-5), DtLater) + Task("T3", "Later", DtLater)))
			{
				// Empty-named controls are day labels. The expected order is the all-day item, the
				// timed appointment, then tasks. "Done" appears here because it was completed that
				// day, even though it was due five days before today.
				var CellLater = Cal.Cell(DtLater).Controls.Cast<Control>().Where(C => C.Name != "").Select(C => C.Text).ToList();
				Assert.Equal(new[] { "•Holiday", DtLater.AddHours(9).ToString("t").ToLower() + " Meeting", "Done", "Later" }, CellLater);
				Assert.True(((CheckBox)Cal.Item("Done")).Checked);
				var Overdue = (CheckBox)Cal.Item("Overdue");
				Assert.Equal("Overdue (due " + DtToday.AddDays(-3).ToShortDateString() + ")", Overdue.Text);
				Assert.Equal(System.Drawing.Color.Red.ToArgb(), Overdue.ForeColor.ToArgb());
				Assert.Same(Cal.Cell(DtToday), Overdue.Parent);
				// Three months ahead lies outside the 42 cells shown.
				Assert.DoesNotContain(Cal.Items(), C => C.Text.Contains("Elsewhere"));
				Assert.Same(Cal.Cell(DtGridEnd), Cal.Item("Last day").Parent);
				// An item removed in Outlook after the last day's item was opened takes only its own place.
				Cal.OpenItemFromCtrl(Cal.Item("Last day"), null);
				((AppointmentItem)new OutlookApp().GetNamespace("MAPI").GetItemFromID("A1", null)).Delete();
				// Lets the removal event from the store run on the UI thread before the grid is
				// checked.
				Pump(200);
				Assert.NotNull(Cal.Item("Last day"));
				Assert.DoesNotContain(Cal.Items(), C => C.Text.Contains("Meeting"));
			}
		}

		[Fact]
		public void MonthAndYearButtonsMoveTheGridAndRepaintIt()
		{
			using (var Cal = Start(Appt("A1", "Next month", DtNextMonth.AddDays(14).AddHours(10)), Task("T1", "Overdue", DtToday.AddDays(-1))))
			{
				Cal.NextMonth.PerformClick();
				Assert.Equal(DtNextMonth.ToString("MMMM yyyy"), Cal.Month);
				Assert.NotNull(Cal.Item("Next month"));
				// The test requires the overdue task to be gone once another month is shown.
				Assert.DoesNotContain(Cal.Items(), C => C.Text.Contains("Overdue"));
				Cal.YearUp.PerformClick();
				Assert.Equal(DtNextMonth.AddYears(1).ToString("MMMM yyyy"), Cal.Month);
				Cal.YearDown.PerformClick();
				Cal.LastMonth.PerformClick();
				Assert.Equal(DtToday.ToString("MMMM yyyy"), Cal.Month);
				// Every one of the 42 cells is coloured exactly when it lies outside the current
				// month or on a weekend.
				for (DateTime Dt = Cal.GridStart; Dt < Cal.GridStart.AddDays(42); Dt = Dt.AddDays(1))
				{
					bool BWeekend = Dt.DayOfWeek == DayOfWeek.Saturday || Dt.DayOfWeek == DayOfWeek.Sunday;
					bool BColoured = Dt.Month != DtToday.Month || BWeekend;
					Assert.Equal(BColoured, Cal.Cell(Dt).BackColor != Cal.BackColor);
				}
			}
		}

		[Fact]
		public void GridStartsAWeekEarlyWhenTheFirstIsSundayOrMonday()
		{
			using (var Cal = Start("", ""))
			{
				// These are a Sunday, a Monday and a Tuesday 1st: the two week-early cases and one
				// ordinary case.
				foreach (DateTime DtFirst in new[] { new DateTime(2026, 11, 1), new DateTime(2027, 11, 1), new DateTime(2026, 12, 1) })
				{
					Cal.Go(DtFirst);
					Assert.Equal(GridStartOf(DtFirst), Cal.GridStart);
				}
			}
		}

		[Fact]
		public void ClickOrMenuOpensTheItemInOutlook()
		{
			using (var Cal = Start(Appt("A1", "Dentist", DtToday.AddHours(15)), Task("T1", "Call", DtToday.AddDays(2))))
			{
				Cal.OpenItemFromCtrl(Cal.Item("Dentist"), new MouseEventArgs(MouseButtons.Left, 1, 40, 5, 0));
				Cal.Menu(Cal.Item("Call"), "&Open Item");
				Assert.Contains("opened appointment \"Dentist\"", SOut.ToString());
				Assert.Contains("opened task \"Call\"", SOut.ToString());
				// Opening a task must not tick it.
				Assert.False(((CheckBox)Cal.Item("Call")).Checked);
			}
		}

		[Fact]
		public void DeleteRemovesTheItemFromOutlookAndTheGrid()
		{
			using (var Cal = Start(Appt("A1", "Dentist", DtToday.AddHours(15)) + Appt("A2", "Gym", DtToday.AddHours(18)), ""))
			{
				Cal.Menu(Cal.Item("Dentist"), "&Delete Item");
				Assert.DoesNotContain("Dentist", StoreText());
				// The second space-separated word of an appointment's text is its subject, after
				// the time.
				Assert.Equal(new[] { "Gym" }, Cal.Items().Where(C => C.Name.StartsWith("A")).Select(C => C.Text.Split(' ')[1]));
			}
		}

		[Fact]
		public void TickingATaskCompletesItOnce()
		{
			using (var Cal = Start("", Task("T1", "Report", DtToday.AddDays(2))))
			{
				var Box = (CheckBox)Cal.Item("Report");
				// Ticking, unticking and ticking again before the pump must still leave a single
				// completed record and a single control.
				Box.CheckState = CheckState.Checked;
				Box.CheckState = CheckState.Unchecked;
				Box.CheckState = CheckState.Checked;
				Pump(800);
				// The completion date is today because TaskItem's Status setter stamps
				// DateTime.Today. The attribute order follows TaskItem.Save: status, then dueDate,
				// then dateCompleted.
				Assert.Contains("status=\"olTaskComplete\" dueDate=\"" + DtToday.AddDays(2).ToString("s") + "\" dateCompleted=\"" + DtToday.ToString("s"), StoreText());
				Assert.Single(Cal.Items());
				// Reopening the task resets DateCompleted to the "no date" value, so Save drops
				// the dateCompleted attribute.
				Box.CheckState = CheckState.Unchecked;
				Pump(800);
				Assert.Contains("olTaskNotStarted", StoreText());
			}
		}

		[Fact]
		public void DropMovesAnItemAndCopyKeepsTheOriginal()
		{
			DateTime DtTo = DtToday.AddDays(2);
			using (var Cal = Start(Appt("A1", "Dentist", DtToday.AddHours(15)), Task("T1", "Done", DtToday.AddDays(-9), DtToday)))
			{
				// A move keeps the 15:00 start and one-hour length on the new day. A copy leaves
				// the completed task on today.
				Cal.Drop("A1", DtTo, DragDropEffects.Move);
				Cal.Drop("T1", DtTo, DragDropEffects.Copy);
				Pump(300);
				Assert.Contains("start=\"" + DtTo.AddHours(15).ToString("s") + "\" end=\"" + DtTo.AddHours(16).ToString("s"), StoreText());
				// Splitting on the subject gives one more piece than there are matches, so 2 means
				// the original plus one copy.
				Assert.Equal(2, StoreText().Split(new[] { "subject=\"Done\"" }, StringSplitOptions.None).Length - 1);
				Assert.Equal(new[] { "Dentist", "Done" }, Cal.Cell(DtTo).Controls.Cast<Control>().Where(C => C.Name != "").Select(C => C.Text.Split(' ').Last()));
				Assert.Contains(Cal.Cell(DtToday).Controls.Cast<Control>(), C => C.Text == "Done");
			}
		}

		[Fact]
		public void CellMenuOpensNewNoteAppointmentAndTaskOnThatDay()
		{
			DateTime DtOn = DtToday.AddDays(3);
			using (var Cal = Start("", ""))
			{
				// The cell's first child is the target the menu opens on.
				var Day = Cal.Cell(DtOn).Controls[0];
				Cal.Menu(Day, "New &Note");
				Cal.Menu(Day, "New &Appointment");
				Cal.Menu(Day, "New &Task");
				string StrOut = SOut.ToString();
				// A new note opens as an appointment at the day's midnight, and a new appointment
				// at 8:00.
				Assert.Contains("opened appointment \"\" on " + DtOn.ToString("g"), StrOut);
				Assert.Contains("opened appointment \"\" on " + DtOn.AddHours(8).ToString("g"), StrOut);
				Assert.Contains("opened task \"\" due " + DtOn.ToString("d"), StrOut);
			}
		}

		[Fact]
		public void DoubleClickExpandsTheDayAndItsTaskCanBeTicked()
		{
			using (var Cal = Start(Appt("A1", "Dentist", DtToday.AddHours(15)), Task("T1", "Report", DtToday.AddDays(2))))
			{
				Cal.DoubleClickCell(DtToday.AddDays(2));
				Assert.True(Cal.Expando.Visible);
				Assert.Equal(DtToday.AddDays(2), Cal.Expando.GetDate());
				// Only the task "Report" is due that day, so the expanded day holds exactly one
				// checkbox.
				var Box = Cal.Expando.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<CheckBox>().Single();
				Box.CheckState = CheckState.Checked;
				Pump(800);
				Assert.Contains("olTaskComplete", StoreText());
			}
		}

		[Fact]
		public void DuplicateCopiesAnItemOntoTheChosenDays()
		{
			using (var Cal = Start(Appt("A1", "Dentist", DtToday.AddHours(15)), ""))
			{
				var Dif = new DuplicateItemForm(Cal, null);
				Dif.Open(new OutlookApp().GetNamespace("MAPI").GetItemFromID("A1", null));
				// With 0 as the second argument the list holds one entry. The second call's result
				// is checked below: copies on days 1, 8 and 15 after today.
				Dif.SelectInitial(DtToday.AddDays(1), 0, DuplicateItemForm.DurationEnum.Day, 5);
				Assert.Single(Dif.Controls.OfType<ListBox>().Single().Items);
				Dif.SelectInitial(DtToday.AddDays(1), 1, DuplicateItemForm.DurationEnum.Week, 3);
				Dif.Controls.OfType<Button>().Single(B => B.Text == "OK").PerformClick();
				Pump(300);
				foreach (int NDays in new[] { 1, 8, 15 })
					Assert.Contains("start=\"" + DtToday.AddDays(NDays).AddHours(15).ToString("s") + "\"", StoreText());
				Assert.Contains(Cal.Cell(DtToday.AddDays(1)).Controls.Cast<Control>(), C => C.Text.EndsWith("Dentist"));
				// Four occurrences: the original plus three copies.
				Assert.Equal(4, StoreText().Split(new[] { "Dentist" }, StringSplitOptions.None).Length - 1);
			}
		}

		[Fact]
		public void OptionsChooseTheCalendarFolderAndKeepItForTheNextStart()
		{
			using (var Cal = Start(Appt("A1", "Dentist", DtToday.AddHours(15)), ""))
			{
				// Each answer goes to the next modal dialog in turn. Picking Tasks brings up the
				// type-mismatch message, which is answered before Family is picked.
				var Seen = Answer("&Options...", "Choose &Calendar Folder...", "Tasks", "OK", "Family", "OK", "Close");
				Cal.ShowHelpDlg();
				Assert.Contains("Folder Type Doesn't Match", Seen);
				Assert.NotNull(Cal.Item("Family dinner"));
				Assert.DoesNotContain(Cal.Items(), C => C.Text.Contains("Dentist"));
				// Any dialog while opening an item from the second store would be recorded in
				// Seen.
				Seen = Answer("Cancel");
				Cal.OpenItemFromCtrl(Cal.Item("Family dinner"), null);
				Assert.Empty(Seen);
			}
			// Started keeps the registry that Start cleared, so the folder choice must come back
			// from the saved settings.
			using (var Cal = Started())
			{
				var Seen = Answer("Cancel");
				Cal.OpenItemFromCtrl(Cal.Item("Family dinner"), null);
				Assert.Empty(Seen);
				Assert.Contains("opened appointment \"Family dinner\"", SOut.ToString());
				// Picking Calendar and then cancelling must keep Family as the calendar folder.
				Answer("&Options...", "Choose &Calendar Folder...", "Calendar", "Cancel", "Close");
				Cal.ShowHelpDlg();
				Assert.Equal("Family", Cal.GetCalFolder().Name);
			}
		}

		[Fact]
		public void HelpDialogShowsNameAndVersion()
		{
			using (var Cal = Start("", ""))
			{
				var Dlg = new HelpDlg(Cal);
				// The labels sit in the Controls collection in reverse order of the expected
				// reading.
				Assert.Equal(new[] { "Syvorix Calendar", "Version 1.0" }, Dlg.Controls.OfType<Label>().Select(L => L.Text).Reverse());
			}
		}
		[Fact]
		public void VersionCheckOffersNewerVersionOrDisablesAWeekApart()
		{
			using (var Listener = new HttpListener())
			using (var Cal = Start("", ""))
			{
				// Serves the version text at the address the app requests, as the log message in
				// the next test shows.
				Listener.Prefixes.Add("http://127.0.0.1:8765/");
				Listener.Start();
				// With the running version 1.0, the first line offers a newer version. The test
				// requires a second line of 1.0 to keep the app enabled and 1.1 to disable it.
				string StrFile = "1.2\n1.0";
				int NRequests = 0;
				new Thread(() =>
				{
					// Stopping the listener makes GetContext throw; the catch swallows it and
					// IsListening ends the loop.
					while (Listener.IsListening)
					{
						try
						{
							var Ctx = Listener.GetContext();
							NRequests++;
							byte[] Data = System.Text.Encoding.ASCII.GetBytes(StrFile);
							Ctx.Response.OutputStream.Write(Data, 0, Data.Length);
							Ctx.Response.Close();
						}
						catch (Exception) { }
					}
				}).Start();
				Registry.CurrentUser.CreateSubKey("Software\\Syvorix\\Calendar").SetValue("FirstRun", 0);
				Cal.AllowVersionCheck();
				var Seen = Answer("Cancel");
				Cal.TryVersionCheck();
				Assert.Equal(new[] { "Newer Version Available" }, Seen);
				Assert.False(Cal.Disabled);

				StrFile = "1.3\n1.1";
				Cal.AllowVersionCheck();
				Cal.TryVersionCheck();
				// Without resetting LastVerCheck, the second check makes no request, so the count
				// stays at 1.
				Assert.Equal(1, NRequests);

				// Clearing LastVerCheck lets the next check fetch the file again.
				Registry.CurrentUser.CreateSubKey("Software\\Syvorix\\Calendar").SetValue("LastVerCheck", 0);
				Cal.AllowVersionCheck();
				Seen = Answer("Cancel", "Cancel");
				Cal.TryVersionCheck();
				Assert.Equal(new[] { "Version Not Supported", "Newer Version Available" }, Seen);
				Assert.True(Cal.Disabled);
				// Once disabled, the grid shows the month asserted here and navigation is off.
				Assert.Equal("December 2017", Cal.Month);
				Assert.False(Cal.NextMonth.Enabled);
			}
		}

		[Fact]
		public void UnreachableVersionFileShowsNothingAndIsLogged()
		{
			using (var Cal = Start("", ""))
			{
				Registry.CurrentUser.CreateSubKey("Software\\Syvorix\\Calendar").SetValue("FirstRun", 0);
				Cal.AllowVersionCheck();
				var Seen = Answer("Cancel");
				Cal.TryVersionCheck();
				Pump(300);
				Assert.Empty(Seen);
				Assert.False(Cal.Disabled);
				// Nothing listens at that address in this test, so the check fails with no dialog
				// and only a log line.
				Assert.Contains("Version check at http://127.0.0.1:8765/pcal-version.txt failed.", File.ReadAllText(LogPath()));
			}
		}

		[Fact]
		public void TrialStartsSilentlyAndDisablesTheAppAfterThirtyDays()
		{
			using (var Cal = Start("", ""))
			{
				// Start deleted the key, so a non-zero value shows the trial start was written
				// during startup.
				Assert.NotEqual(0, (int)Registry.CurrentUser.OpenSubKey("Software\\Syvorix\\Calendar").GetValue("TrialStart"));
				Assert.False(Cal.Disabled);
				// Seconds since 1970, taken 31 days ago, so the trial of thirty days has run out.
				int NMonthAgo = (int)(DateTime.Now.AddDays(-31) - new DateTime(1970, 1, 1)).TotalSeconds;
				Registry.CurrentUser.CreateSubKey("Software\\Syvorix\\Calendar").SetValue("TrialStart", NMonthAgo);
				var Seen = Answer("Cancel");
				Cal.GetReg().RegistrationCheck();
				Assert.Equal(new[] { "Trial Ended" }, Seen);
				Assert.True(Cal.Disabled);
			}
		}

		[Fact]
		public void OutlookItemEventsKeepTheGridCurrentAfterNavigating()
		{
			using (var Cal = Start(Appt("A1", "Moved away", DtToday.AddHours(8)), ""))
			{
				// Moving away and back rebuilds the grid; the item events must still reach it.
				Cal.NextMonth.PerformClick();
				Cal.LastMonth.PerformClick();
				var Away = (AppointmentItem)new OutlookApp().GetNamespace("MAPI").GetItemFromID("A1", null);
				// Two hours before the grid start puts the appointment off the grid.
				Away.Start = Cal.GridStart.AddHours(-2);
				Away.Save();
				var Folder = new OutlookApp().GetNamespace("MAPI").GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
				var Item = (AppointmentItem)Folder.Items.Add(OlItemType.olAppointmentItem);
				Item.Subject = "Added";
				Item.Start = DtToday.AddHours(10);
				Item.Save();
				Pump(200);
				Assert.DoesNotContain(Cal.Items(), C => C.Text.EndsWith("Moved away"));
				Assert.Equal(1, Cal.Items().Count(C => C.Text.EndsWith("Added")));
				Item.Subject = "Changed";
				Item.Start = DtToday.AddDays(1).AddHours(10);
				Item.Save();
				Pump(200);
				Assert.Same(Cal.Cell(DtToday.AddDays(1)), Cal.Item("Changed").Parent);
				Item.Delete();
				Pump(200);
				// The moved item is off the grid and the added one is deleted, so no items remain.
				Assert.Empty(Cal.Items());
			}
		}

		[Fact]
		public void WindowPositionIsKeptBetweenRuns()
		{
			using (var Cal = Start("", ""))
			{
				Cal.Location = new System.Drawing.Point(40, 30);
				Cal.Size = new System.Drawing.Size(900, 500);
				// Closing stores the bounds that the next start, on the same registry, must
				// restore.
				Cal.Close();
			}
			using (var Cal = Started())
			{
				Assert.Equal(new System.Drawing.Point(40, 30), Cal.Location);
				Assert.Equal(new System.Drawing.Size(900, 500), Cal.Size);
			}
		}

		[Fact]
		public void UnreachableItemOffersToReopenOutlook()
		{
			using (var Cal = Start(Appt("A1", "Dentist", DtToday.AddHours(15)) + Appt("A2", "Gym", DtToday.AddHours(18)), ""))
			{
				Cal.DoubleClickCell(DtToday);
				// The copy in the expanded day stays on screen after its item is deleted from the
				// store.
				var Copy = Cal.Expando.Controls.OfType<FlowLayoutPanel>().Single().Controls.Cast<Control>().Single(C => C.Text.EndsWith("Dentist"));
				((AppointmentItem)new OutlookApp().GetNamespace("MAPI").GetItemFromID("A1", null)).Delete();
				var Seen = Answer("OK");
				Cal.OpenItemFromCtrl(Copy, new MouseEventArgs(MouseButtons.Left, 1, 40, 5, 0));
				// After "OK" on the error, the grid is reloaded and only "Gym" remains.
				Pump(1000);
				Assert.Equal(new[] { "Error Opening Item" }, Seen);
				Assert.Equal(new[] { "Gym" }, Cal.Items().Select(C => C.Text.Split(' ')[1]));
			}
		}

		[Fact]
		public void EveryRunIsLogged()
		{
			using (var Cal = Start("", ""))
			{
				// The header names the process and the running version.
				Assert.Contains("---- Process ID: " + System.Diagnostics.Process.GetCurrentProcess().Id + ", Ver: 1.0", File.ReadAllText(LogPath()));
				Assert.Contains("InitOutlook done.", File.ReadAllText(LogPath()));
			}
		}

		/// <summary>
		/// The grid starts a week before the 1st when the 1st falls on Sunday or Monday.
		/// </summary>
		static DateTime GridStartOf(DateTime DtFirst)
		{
			// Sunday is 0 and Monday is 1, so both move back a full extra week. A Sunday 1st goes
			// back 7 days, a Monday 1st 8 days and a Tuesday 1st 2 days, so each grid starts on a
			// Sunday.
			int NBack = (int)DtFirst.DayOfWeek <= 1 ? (int)DtFirst.DayOfWeek + 7 : (int)DtFirst.DayOfWeek;
			return DtFirst.AddDays(-NBack);
		}

		static string LogPath()
		{
			// The log file sits under the local application data folder.
			return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Syvorix", "pcal.log");
		}
	}
}
