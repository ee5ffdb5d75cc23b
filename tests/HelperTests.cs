/*
 * Checks that Helper.checkSignature accepts a file whose ten names are followed by
 * Helper.fileSignature, and rejects both another stamp and a file cut short.
 */
using System;
using System.IO;
using Xunit;

namespace EditBellalorTrainer.Tests
{
	public class HelperTests
	{
		[Fact]
		public void checkSignatureNeedsStampAfterTenNames()
		{
			string[] names = { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J" };
			uint[] addresses = new uint[10];
			string trainer = Form1Tests.writeTrainer(names, addresses, Helper.fileSignature);
			string otherStamp = Form1Tests.writeTrainer(names, addresses, "HALOHACKER DESTOP 2004");
			string shortFile = Path.GetTempFileName();
			// Ten one-letter names take 20 bytes, so a file ending 15 bytes past namesOffset stops
			// before the stamp begins.
			byte[] cut = new byte[Form1Tests.namesOffset + 15];
			Array.Copy(File.ReadAllBytes(trainer), cut, cut.Length);
			File.WriteAllBytes(shortFile, cut);

			foreach (string path in new string[] { trainer, otherStamp, shortFile })
			{
				using (Stream stream = File.OpenRead(path))
				{
					Assert.Equal(path == trainer, Helper.checkSignature(stream));
				}
			}
		}
	}
}
