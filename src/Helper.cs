/*
 * Static helpers for Form1: shortening a variable name to a fixed width, asking a yes/no question,
 * and showing a plain message box through the Win32 ANSI call.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace EditBellalorTrainer
{
	/// <summary>
	/// A collection of miscellaneous helper functions and constants.
	/// </summary>
	/// 
	public sealed class Helper
	{
		/// <summary>
		/// The same text that save_XBE_Globals writes after the ten names.
		/// </summary>
		public const String fileSignature = "HALOHACKER DESTOP 2003";

		/// <summary>
		/// Skips the ten null-terminated names from the offset where load_XBE_Globals and
		/// save_XBE_Globals put them, and returns true only when fileSignature follows. A stream
		/// that ends first is not a trainer.
		/// </summary>
		public static bool checkSignature(Stream stream)
		{
			int byteBuf;
			int strCounter = 0;

			stream.Seek(0x1d8f2a, SeekOrigin.Begin);

			while (strCounter < 10)
			{
				if ((byteBuf = stream.ReadByte()) == -1)
				{
					return false;
				}
				if (byteBuf == 0x00)
				{
					strCounter++;
				}
			}

			foreach (char c in fileSignature)
			{
				if (stream.ReadByte() != (byte)c)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Keeps only the part after the last underscore, prefixed with '_', then truncates it to
		/// maxlen. 'cheat_infinite_ammo' gives '_ammo'; a name with no underscore, such as
		/// 'INFINITE AMMO' with maxlen 12, gives 'INFINITE AMM'.
		/// </summary>
		public static string makeShortName(String tempstring, int maxlen)
		{
			String[] tokens = null;

			//Split the name on underscores
			tokens = tempstring.Split(new Char[] {'_'});

			//Keep the last segment of the name
			tempstring = tokens[tokens.Length-1];

			//Put the last delimiter back on
			if (tokens.Length > 1)
			{
				tempstring = "_" + tempstring;
			}

			//Truncate names that are too long
			if (tempstring.Length > maxlen)
			{
				return tempstring.Remove(maxlen, tempstring.Length-maxlen);
			}

			// tempstring is within maxlen here, so compress returns it unchanged.
			String compressed = compress(tempstring, maxlen);
			if (compressed != null)
			{
				return compressed;
			}

			return tempstring;

		}// makeShortName

		public static bool getYesNoDialog(String title, String text)
		{
			DialogResult result = 
				MessageBox.Show(
					text, title, MessageBoxButtons.YesNo);
			
			// True only when the user clicks Yes.
			return result == DialogResult.Yes;
		}

		public static String compress(String text, int maxLength)
		{
			//Only compress a string of this size:
			if(text.Length > maxLength)
			{
				return null;
			}
			else
			{
				return text;
			}
		}

		[DllImportAttribute("user32.dll", EntryPoint = "MessageBoxA", SetLastError=false)]
		private static extern int MessageBoxA(
			int hWnd, string sMsg, string wTitle, uint wType);

		/// <summary>
		/// A wType of 0 shows only an OK button, and an hWnd of 0 gives the box no owner window.
		/// </summary>
		public static int MsgBox(int hWnd, string sMsg, string wTitle, uint wType)
		{ 
			return MessageBoxA(hWnd, sMsg, wTitle, wType); 
		}
	}
}
