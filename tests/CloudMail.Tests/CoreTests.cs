using System;
using System.IO;
using GraphMail;
using Xunit;

namespace CloudMail.Tests
{
	public class CoreTests
	{
		// The table the request signer passes (index is char - 32): URI unreserved chars only.
		private static readonly bool[] SignerTable = {
			false, false, false, false, false, false, false, false, false, false, false, false, false, true, true,
			false, true, true, true, true, true, true, true, true, true, true, false, false, false, false, false,
			false, false, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true,
			true, true, true, true, true, true, true, true, true, true, true, false, false, false, false, true,
			false, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true,
			true, true, true, true, true, true, true, true, true, true, false, false, false, true, false
		};

		[Fact]
		public void UrlEncodingKeepsOnlyUnreservedAndUsesUpperCaseUtf8()
		{
			const string input = "Az09-._~ */+=&é";
			const string expected = "Az09-._~%20%2A%2F%2B%3D%26%C3%A9";
			TextBuffer table = new TextBuffer();
			table.u("x=");
			table.z(input, SignerTable);
			Assert.Equal("x=" + expected, table.s());
			TextBuffer plain = new TextBuffer();
			plain.Jg(input);
			Assert.Equal(expected, plain.s());
		}

		[Fact]
		public void RawBytesSurviveTheTextBuffer()
		{
			byte[] key = new byte[256];
			for (int i = 0; i < key.Length; i++) key[i] = (byte)i;
			TextBuffer buffer = new TextBuffer();
			buffer.s(key);
			Assert.Equal(256, buffer.A());
			Assert.Equal(key, buffer.j());
		}

		[Fact]
		public void ConfigQueryParsesIndexAndValue()
		{
			ConfigQuery write = new ConfigQuery("QueryParamName[2]=a=b ");
			Assert.True(write.s("queryparamname"));
			Assert.False(write.u());
			Assert.Equal("QueryParamName", write.A());
			Assert.Equal(2, write.s());
			Assert.Equal("2", write.j());
			Assert.Equal("a=b ", write.M());

			ConfigQuery read = new ConfigQuery("XChildName");
			Assert.True(read.u());
			Assert.Equal(-1, read.s());
			Assert.Equal("", read.j());
		}

		[Fact]
		public void SplitKeepsEmptiesButListSplitDropsThem()
		{
			Assert.Equal(new[] { "a", "", "b", "" }, MailUtils.bd("a\r\n\r\nb\r\n", "\r\n"));
			Assert.Equal(new[] { "a", "b" }, MailUtils.w(" a ; ;b;", ";", true));
			Assert.Empty(MailUtils.w("", ";", true));
		}

		[Fact]
		public void DirectoryListingKeepsOnlyQueuedFiles()
		{
			string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			try
			{
				foreach (string name in new[] { "one.queued", "two.QUEUED", "three.queued.tmp", "four.sent", "five.queued" })
					File.WriteAllText(Path.Combine(dir, name), "x");
				string[] names = new FileHandle(dir).j(new QueuedFileFilter());
				Assert.Equal(new[] { "five.queued", "one.queued" }, names);
				Assert.Null(new FileHandle(Path.Combine(dir, "missing")).j(new QueuedFileFilter()));
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}
	}
}
