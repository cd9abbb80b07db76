// Stand-in for Outlook's interop assembly: a folder's items, with Sort, Restrict and the item events.
// Restrict reads Outlook's filter form: [Property] compared by =, <>, <, <=, >, >= with a quoted date
// (read in the current culture) or a number, joined by AND / OR, with parentheses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook
{
	public class Items : IEnumerable
	{
		private MAPIFolder MFolder;
		private List<object> MList;

		public event ItemsEvents_ItemAddEventHandler ItemAdd;
		public event ItemsEvents_ItemChangeEventHandler ItemChange;
		public event ItemsEvents_ItemRemoveEventHandler ItemRemove;

		internal Items(MAPIFolder Folder, List<object> List)
		{
			MFolder = Folder;
			MList = List;
		}

		public int Count { get { return MList.Count; } }

		/// <summary>
		/// Stored but never read in this stub. In Outlook, when the items are sorted by Start, it
		/// makes the collection list each occurrence of a recurring appointment.
		/// </summary>
		public bool IncludeRecurrences { get; set; }

		/// <summary>
		/// Sorts by the property; items without it keep their order.
		/// </summary>
		public void Sort(string Property)
		{
			// Outlook's Sort takes the property in brackets, as "[Start]", plus an optional
			// descending flag. Here the string goes to reflection unchanged, so a bracketed name
			// matches no property and the order stays as it was.
			MList = MList.OrderBy(O => ValueOf(O, Property) as IComparable).ToList();
		}

		public Items Restrict(string Filter)
		{
			Func<object, bool> Match = new FilterParser(Filter).Parse();
			return MFolder.NewItems(MList.Where(Match));
		}

		public object Add(object Type)
		{
			return MFolder.NewItem((OlItemType)Type);
		}

		public IEnumerator GetEnumerator()
		{
			return MList.GetEnumerator();
		}

		internal void Raise(bool BAdded, object Item)
		{
			if (BAdded && ItemAdd != null)
				ItemAdd(Item);
			if (!BAdded && ItemChange != null)
				ItemChange(Item);
		}

		internal void RaiseRemove()
		{
			if (ItemRemove != null)
				ItemRemove();
		}

		internal static object ValueOf(object Item, string Property)
		{
			var Prop = Item.GetType().GetProperty(Property);
			return Prop == null ? null : Prop.GetValue(Item);
		}

		private class FilterParser
		{
			private List<string> MTokens;
			private int MPos;

			internal FilterParser(string Filter)
			{
				MTokens = Regex.Matches(Filter, @"\[[^\]]*\]|'[^']*'|<>|<=|>=|[=<>()]|[^\s()=<>]+").Cast<Match>().Select(M => M.Value).ToList();
			}

			internal Func<object, bool> Parse()
			{
				Func<object, bool> Match = ParseOr();
				if (MPos != MTokens.Count)
					throw Error();
				return Match;
			}

			private Func<object, bool> ParseOr()
			{
				Func<object, bool> Left = ParseAnd();
				while (Take("OR"))
				{
					Func<object, bool> L = Left, R = ParseAnd();
					Left = O => L(O) || R(O);
				}
				return Left;
			}

			private Func<object, bool> ParseAnd()
			{
				Func<object, bool> Left = ParseTerm();
				while (Take("AND"))
				{
					Func<object, bool> L = Left, R = ParseTerm();
					Left = O => L(O) && R(O);
				}
				return Left;
			}

			private Func<object, bool> ParseTerm()
			{
				if (Take("("))
				{
					Func<object, bool> Inner = ParseOr();
					if (!Take(")"))
						throw Error();
					return Inner;
				}
				string StrProp = Next(), StrOp = Next(), StrValue = Next();
				if (!StrProp.StartsWith("[") || !new[] { "=", "<>", "<", "<=", ">", ">=" }.Contains(StrOp))
					throw Error();
				StrProp = StrProp.Trim('[', ']');
				StrValue = StrValue.Trim('\'');
				return O => Holds(Compare(ValueOf(O, StrProp), StrValue), StrOp);
			}

			private static int Compare(object Value, string StrValue)
			{
				if (Value is DateTime)
					return ((DateTime)Value).CompareTo(DateTime.Parse(StrValue, CultureInfo.CurrentCulture));
				return Convert.ToDouble(Value).CompareTo(double.Parse(StrValue, CultureInfo.InvariantCulture));
			}

			private static bool Holds(int NCompare, string StrOp)
			{
				switch (StrOp)
				{
					case "=": return NCompare == 0;
					case "<>": return NCompare != 0;
					case "<": return NCompare < 0;
					case "<=": return NCompare <= 0;
					case ">": return NCompare > 0;
					default: return NCompare >= 0;
				}
			}

			private bool Take(string StrToken)
			{
				if (MPos < MTokens.Count && string.Equals(MTokens[MPos], StrToken, StringComparison.OrdinalIgnoreCase))
				{
					MPos++;
					return true;
				}
				return false;
			}

			private string Next()
			{
				if (MPos >= MTokens.Count)
					throw Error();
				return MTokens[MPos++];
			}

			private Exception Error()
			{
				return new COMException("Cannot parse condition: " + string.Join(" ", MTokens), unchecked((int)0x80020009));
			}
		}
	}
}
