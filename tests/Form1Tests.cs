/*
 * One test a job of the main window, driven through Form1's own lists, buttons and methods.
 * Trainer files are written by the tests into a temporary folder.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EditBellalorTrainer.Tests
{
	/// <summary>
	/// Each test builds a fresh Form1, shows it and drives it through its named controls, reaching
	/// private fields and load_XBE_Globals by reflection where no control exposes them.
	/// </summary>
	public class Form1Tests
	{
		/// <summary>
		/// The names zone written from namesOffset must fit in the 0x1DE bytes before
		/// addressesOffset, or the address writes that follow overwrite its end.
		/// </summary>
		public const int namesOffset = 0x1d8f2a;
		public const int addressesOffset = 0x1d9108;
		/// <summary>
		/// Code page 28591 maps each byte 0x00 to 0xFF to the char of the same value, so every char
		/// becomes exactly one byte and the 0xFF marker survives the trip through strings.
		/// </summary>
		static readonly Encoding latin1 = Encoding.GetEncoding(28591);

		/// <summary>
		/// Writes a file laid out as save_XBE_Globals writes it: the names, the stamp, 0x00 and
		/// 0xFF from namesOffset, and the little-endian addresses from addressesOffset.
		/// </summary>
		public static string writeTrainer(string[] names, uint[] addresses, string stamp)
		{
			// A fresh GUID name keeps each test's file apart from every other.
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xbe");
			// The buffer ends 40 bytes past addressesOffset, room for exactly ten 4-byte
			// addresses; an eleventh would make CopyTo throw.
			byte[] data = new byte[addressesOffset + 40];
			MemoryStream zone = new MemoryStream();
			foreach (string name in names)
			{
				// The count name.Length + 1 is right only because this encoding gives one byte per
				// char; the NUL ends each name.
				zone.Write(latin1.GetBytes(name + "\0"), 0, name.Length + 1);
			}
			zone.Write(latin1.GetBytes(stamp + "\0\xFF"), 0, stamp.Length + 2);
			zone.ToArray().CopyTo(data, namesOffset);
			for (int i = 0; i < addresses.Length; i++)
			{
				// Slot i takes the four bytes at addressesOffset + 4 * i; slots with no address
				// given stay zero.
				BitConverter.GetBytes(addresses[i]).CopyTo(data, addressesOffset + 4 * i);
			}
			File.WriteAllBytes(path, data);
			return path;
		}

		/// <summary>
		/// Ten names, prefix plus digit: "SLOT " gives "SLOT 0" through "SLOT 9".
		/// </summary>
		static string[] slotNames(string prefix)
		{
			string[] names = new string[10];
			for (int i = 0; i < 10; i++)
			{
				names[i] = prefix + i;
			}
			return names;
		}

		/// <summary>
		/// The tests expect slot 0's value to bring up the cheat_deathless_player description, slot
		/// 1's zero to show as NULL, and slot 9's value to survive load and save.
		/// </summary>
		static readonly uint[] slotAddresses =
			{ 0x2fab50, 0, 0x2e3a38, 3, 4, 5, 6, 7, 8, 0x21f293 };

		static T control<T>(Form form, string name) where T : Control
		{
			// Nested controls are searched too; a missing name throws at [0] and a control of
			// another type throws on the cast.
			return (T)form.Controls.Find(name, true)[0];
		}

		static object field(Form form, string name)
		{
			// GetField returns null for a field Form1 lacks, so a renamed field shows up as a
			// NullReferenceException here and in setField.
			return typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		static void setField(Form form, string name, object value)
		{
			typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, value);
		}

		/// <summary>
		/// Does what the Open handler does once the dialog has given a trainer file.
		/// </summary>
		static void open(Form1 form, string path)
		{
			// The stream is opened for reading and writing and left open; the saving test closes
			// it before reading the file itself.
			setField(form, "gStream", new FileStream(path, FileMode.Open, FileAccess.ReadWrite));
			control<Button>(form, "loadButton").Enabled = true;
			control<Button>(form, "saveButton").Enabled = true;
			// Invoke wraps any exception the load throws in a TargetInvocationException.
			typeof(Form1).GetMethod("load_XBE_Globals", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
		}

		/// <summary>
		/// Presses Open and answers the file dialog as a user does: types the path, sets the
		/// Open Readonly box and presses the dialog's Open.
		/// </summary>
		static void openThroughDialog(Form1 form, string path, bool readOnly)
		{
			// A Windows Forms timer ticks on the UI thread, so it still fires while the dialog
			// opened by the click below runs its own message loop, and that is how the dialog gets
			// answered.
			Timer timer = new Timer();
			timer.Tick += delegate
			{
				// Stopping first makes the handler run once, even if answering takes longer than
				// the interval.
				timer.Stop();
				// The newest open form is taken to be the dialog.
				Form dialog = Application.OpenForms[Application.OpenForms.Count - 1];
				Button open = null;
				foreach (Control c in dialog.Controls)
				{
					if (c is ComboBox && c.Text == "")
					{
						c.Text = path;
					}
					else if (c is CheckBox)
					{
						((CheckBox)c).Checked = readOnly;
					}
					else if (c is Button && c.Text == "Open")
					{
						open = (Button)c;
					}
				}
				// If no button reads "Open", open is still null and this throws.
				open.PerformClick();
			};
			timer.Start();
			control<Button>(form, "openButton").PerformClick();
			// Reached only after the dialog has closed and PerformClick has returned.
			timer.Dispose();
		}

		static Form1 newForm()
		{
			Form1 form = new Form1();
			// Showing the window lists it in Application.OpenForms, as for a user, so a dialog
			// opened over it is the newest form there.
			form.Show();
			return form;
		}

		static string[] slots(Form form)
		{
			// Each text comes from the item's ToString, such as "NULL (NULL)" for an empty slot.
			CheckedListBox box = control<CheckedListBox>(form, "xbeGlobalsListBox");
			string[] texts = new string[box.Items.Count];
			for (int i = 0; i < texts.Length; i++)
			{
				texts[i] = box.Items[i].ToString();
			}
			return texts;
		}

		[Fact]
		public void startShowsCatalogAndEmptyDisabledSlots()
		{
			using (Form1 form = newForm())
			{
				CheckedListBox catalog = control<CheckedListBox>(form, "haloGlobalsListBox");
				// Slots stay disabled, and Load and Save unavailable, until a file is open.
				Assert.Equal(54, catalog.Items.Count);
				Assert.Equal("NEVER DIE (cheat_deathless_player)", catalog.Items[11].ToString());
				Assert.Equal(10, slots(form).Length);
				Assert.All(slots(form), s => Assert.Equal("NULL (NULL)", s));
				Assert.False(control<CheckedListBox>(form, "xbeGlobalsListBox").Enabled);
				Assert.False(control<Button>(form, "loadButton").Enabled);
				Assert.False(control<Button>(form, "saveButton").Enabled);
			}
		}

		[Fact]
		public void catalogSelectionShowsIdentifierAndAddress()
		{
			using (Form1 form = newForm())
			{
				control<CheckedListBox>(form, "haloGlobalsListBox").SelectedIndex = 13;
				// The description joins the identifier and the address in upper-case hex.
				Assert.Equal("cheat_infinite_ammo, 0x2FAB52", control<TextBox>(form, "haloGlobalsDesc").Text);
			}
		}

		[Fact]
		public void loadFillsSlotsFromFileAndEnablesThem()
		{
			// The first file is opened through the helper, the second through the real dialog,
			// each under its own name so the backup count below sees only the second.
			string path = writeTrainer(slotNames("SLOT "), slotAddresses, Helper.fileSignature);
			using (Form1 form = newForm())
			{
				open(form, path);
				Assert.Equal("SLOT 0 (NULL)", slots(form)[0]);
				Assert.Equal("SLOT 9 (NULL)", slots(form)[9]);
				CheckedListBox box = control<CheckedListBox>(form, "xbeGlobalsListBox");
				Assert.True(box.Enabled);
				Assert.Equal(0x21f293UL, ((HALOGLOBAL)box.Items[9]).address);
			}

			path = writeTrainer(slotNames("READ "), slotAddresses, Helper.fileSignature);
			using (Form1 form = newForm())
			{
				// A read-only open fills the slots but keeps Save off and makes no backup;
				// reopening writable turns Save on and leaves exactly one file matching the path
				// plus ".*.bak".
				openThroughDialog(form, path, true);
				Assert.Equal("READ 0 (NULL)", slots(form)[0]);
				Assert.True(control<Button>(form, "loadButton").Enabled);
				Assert.False(control<Button>(form, "saveButton").Enabled);
				Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(path), Path.GetFileName(path) + ".*.bak"));
				openThroughDialog(form, path, false);
				Assert.True(control<Button>(form, "saveButton").Enabled);
				Assert.Single(Directory.GetFiles(Path.GetDirectoryName(path), Path.GetFileName(path) + ".*.bak"));
			}
		}

		[Fact]
		public void slotSelectionShowsCatalogDescriptionOrOwnText()
		{
			string path = writeTrainer(slotNames("SLOT "), slotAddresses, Helper.fileSignature);
			using (Form1 form = newForm())
			{
				open(form, path);
				CheckedListBox box = control<CheckedListBox>(form, "xbeGlobalsListBox");
				// Slot 0's address matches a catalog entry, so that identifier is shown; slot 1's
				// zero shows as "NULL, 0x0".
				box.SelectedIndex = 0;
				Assert.Equal("cheat_deathless_player, 0x2FAB50", control<TextBox>(form, "xbeGlobalsDesc").Text);
				box.SelectedIndex = 1;
				Assert.Equal("NULL, 0x0", control<TextBox>(form, "xbeGlobalsDesc").Text);
			}
		}

		[Fact]
		public void transferNeedsBothSelectionsAndCutsName()
		{
			string path = writeTrainer(slotNames("SLOT "), slotAddresses, Helper.fileSignature);
			using (Form1 form = newForm())
			{
				open(form, path);
				Button transfer = control<Button>(form, "transferButton");
				CheckedListBox catalog = control<CheckedListBox>(form, "haloGlobalsListBox");
				CheckedListBox box = control<CheckedListBox>(form, "xbeGlobalsListBox");

				// With only the catalog selected, Transfer must change nothing and leave gDirty
				// false.
				catalog.SelectedIndex = 13;
				transfer.PerformClick();
				Assert.Equal(slotNames("SLOT "), Array.ConvertAll(slots(form), s => s.Replace(" (NULL)", "")));
				Assert.False((bool)field(form, "gDirty"));

				// With a slot selected too, the catalog entry replaces it: the name is cut to
				// twelve characters ("INFINITE AMM"), the address becomes 0x2FAB52 and gDirty is
				// set.
				box.SelectedIndex = 2;
				transfer.PerformClick();
				Assert.Equal("INFINITE AMM (INFINITE AMM)", slots(form)[2]);
				Assert.Equal(0x2fab52UL, ((HALOGLOBAL)box.Items[2]).address);
				Assert.True((bool)field(form, "gDirty"));
			}
		}

		[Fact]
		public void saveWritesWhereLoadReadsAndShrinksNames()
		{
			// "TWELVE CHAR" plus a digit gives twelve-character names, longer than the ten
			// characters Save keeps.
			string path = writeTrainer(slotNames("TWELVE CHAR"), slotAddresses, Helper.fileSignature);
			using (Form1 form = newForm())
			{
				open(form, path);
				control<CheckedListBox>(form, "haloGlobalsListBox").SelectedIndex = 13;
				control<CheckedListBox>(form, "xbeGlobalsListBox").SelectedIndex = 1;
				control<Button>(form, "transferButton").PerformClick();
				control<Button>(form, "saveButton").PerformClick();
				Assert.False((bool)field(form, "gDirty"));
				string[] saved = slots(form);
				((Stream)field(form, "gStream")).Close();

				// File.ReadAllBytes fails while another handle holds write access, which is why
				// gStream was closed just above.
				byte[] data = File.ReadAllBytes(path);
				StringBuilder expected = new StringBuilder();
				for (int i = 0; i < 10; i++)
				{
					// Save cuts every name to ten characters: "TWELVE CHAR3" becomes "TWELVE CHA"
					// and the transferred "INFINITE AMM" becomes "INFINITE A".
					expected.Append(i == 1 ? "INFINITE A" : "TWELVE CHA").Append('\0');
				}
				expected.Append(Helper.fileSignature).Append("\0\xFF");
				Assert.Equal(expected.ToString(), latin1.GetString(data, namesOffset, expected.Length));
				// Slot 1 at addressesOffset + 4 now holds 0x2FAB52 as bytes 52 AB 2F 00; slot 9 at
				// + 36 keeps 0x21F293.
				Assert.Equal(new byte[] { 0x52, 0xAB, 0x2F, 0x00 }, new ArraySegment<byte>(data, addressesOffset + 4, 4));
				Assert.Equal(new byte[] { 0x93, 0xF2, 0x21, 0x00 }, new ArraySegment<byte>(data, addressesOffset + 36, 4));

				// Reopening must give the labels the list showed right after saving, so load reads
				// back what save wrote.
				open(form, path);
				Assert.Equal(saved, slots(form));
			}
		}

		[Fact]
		public void reloadDiscardsTransfer()
		{
			string path = writeTrainer(slotNames("SLOT "), slotAddresses, Helper.fileSignature);
			using (Form1 form = newForm())
			{
				open(form, path);
				control<CheckedListBox>(form, "haloGlobalsListBox").SelectedIndex = 13;
				control<CheckedListBox>(form, "xbeGlobalsListBox").SelectedIndex = 0;
				control<Button>(form, "transferButton").PerformClick();
				Assert.Equal("INFINITE AMM (INFINITE AMM)", slots(form)[0]);
				// Stands for the Yes to job 9's question, which is not driven by a test.
				setField(form, "gDirty", false);
				// Load re-reads the file, so slot 0 gets back "SLOT 0" and 0x2FAB50 and the
				// transfer is lost.
				control<Button>(form, "loadButton").PerformClick();
				HALOGLOBAL slot = (HALOGLOBAL)control<CheckedListBox>(form, "xbeGlobalsListBox").Items[0];
				Assert.Equal("SLOT 0", slot.nameString.ToString());
				Assert.Equal(0x2fab50UL, slot.address);
			}
		}
	}
}
