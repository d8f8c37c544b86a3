/*
 * xUnit tests drive the GSM API against process-wide modem state, which is why parallel test runs
 * are turned off for the assembly. The constructor runs before each test, opens the modem and
 * empties the inbox, so every test starts from the same state. Send and Read wrap the SMS calls
 * with one fixed number, and each read asserts the sender and a non-empty time. The tests pin
 * exact results: version text, date shape, status codes before and after closing, message
 * truncation and GPS sentence type.
 */
using System;
using System.Globalization;
using System.Text;
using GSMNet;
using Xunit;

// The stand-in's state is process-wide, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GSMNet.Tests
{
	public class GSMTests
	{
		private const string Phone = "13800138000";

		//each test starts with the modem open and the inbox empty
		public GSMTests()
		{
			Assert.Equal(GSM.GM_NOERROR, GSM.GM_SYS_InitModem("1234", 3));
			Encode_Msg msg = new Encode_Msg();
			// The empty body is intended: each call removes one message until the call returns 0.
			while (GSM.GM_SMS_GetNewMsg(ref msg) != 0)
			{
			}
		}

		private static int Send(string text, int mode)
		{
			return GSM.GM_SMS_SendMsg(new Encode_Msg { phoneNumber = Phone, msg = text, mode = mode });
		}

		private static Encode_Msg Read()
		{
			Encode_Msg msg = new Encode_Msg();
			Assert.Equal(1, GSM.GM_SMS_GetNewMsg(ref msg));
			Assert.Equal(Phone, msg.phoneNumber);
			Assert.False(string.IsNullOrEmpty(msg.time));
			return msg;
		}

		[Fact]
		public void LibraryInfo()
		{
			Assert.Equal("1.23", GSM.GM_SYS_GetLibVersion());
			string date = GSM.GM_SYS_GetLibDate();
			// "MMM d yyyy" with AllowInnerWhite accepts a space-padded one-digit day, as in two
			// spaces before "5", which keeps the length at 11.
			Assert.Equal(11, date.Length);
			DateTime.ParseExact(date, "MMM d yyyy", CultureInfo.InvariantCulture, DateTimeStyles.AllowInnerWhite);
		}

		[Fact]
		public void OpenAndClose()
		{
			Assert.Equal(GSM.GM_NOERROR, GSM.GM_SYS_InitModem("1234", 3));
			Assert.Equal(GSM.GM_NOERROR, GSM.GM_SYS_InitModem("12345678", 3));
			// Port 0 is the failing case. CloseModem(5) returns GM_ERROR and leaves the modem
			// open, so the status check that follows still reports no error.
			Assert.Equal(GSM.GM_INITERROR, GSM.GM_SYS_InitModem("1234", 0));
			Assert.Equal(GSM.GM_ERROR, GSM.GM_SYS_CloseModem(5));
			Assert.Equal(GSM.GM_NOERROR, GSM.GM_SYS_CheckModemStatus());
			Assert.Equal(GSM.GM_NOERROR, GSM.GM_SYS_CloseModem(0));
		}

		[Fact]
		public void Checks()
		{
			int[] All() => new[] { GSM.GM_SYS_CheckModemStatus(), GSM.GM_SYS_CheckCmdStatus(), GSM.GM_SYS_CheckReg(), GSM.GM_SYS_CheckSignal() };
			Assert.Equal(new[] { 0, 0, 0, 31 }, All());
			GSM.GM_SYS_CloseModem(0);
			// With the modem open, the checks return 0, 0, 0 and a signal of 31. After closing,
			// every check returns -1.
			Assert.Equal(new[] { -1, -1, -1, -1 }, All());
		}

		[Fact]
		public void ModuleName()
		{
			Assert.Equal("STANDIN/" + GSM.GM_SYS_GetLibDate(), GSM.GM_SYS_GetModuleName());
		}

		[Fact]
		public void Sms7Bit()
		{
			Assert.Equal(GSM.GM_NOERROR, Send("first message", GSM.GSM_7BIT));
			Assert.Equal(GSM.GM_NOERROR, Send("second message", GSM.GSM_7BIT));
			// This 200-character 7-bit text comes back cut to its first 160 'a' characters, and no
			// second message holds the 40 'b' characters.
			Assert.Equal(GSM.GM_NOERROR, Send(new string('a', 160) + new string('b', 40), GSM.GSM_7BIT));
			foreach (string text in new[] { "first message", "second message", new string('a', 160) })
			{
				Encode_Msg msg = Read();
				Assert.Equal(GSM.GSM_7BIT, msg.mode);
				Assert.Equal(text, msg.msg);
			}
			Encode_Msg none = new Encode_Msg();
			Assert.Equal(0, GSM.GM_SMS_GetNewMsg(ref none));
		}

		[Fact]
		public void SmsUcs2()
		{
			StringBuilder longText = new StringBuilder();
			for (int i = 0; i < 80; i++)
			{
				// Builds 80 consecutive characters starting at '一'. UCS2 keeps only the first 70,
				// as the last assertion checks.
				longText.Append((char)('一' + i));
			}
			Assert.Equal(GSM.GM_NOERROR, Send("你好, GSM", GSM.GSM_UCS2));
			Assert.Equal(GSM.GM_NOERROR, Send(longText.ToString(), GSM.GSM_UCS2));
			Encode_Msg msg = Read();
			Assert.Equal(GSM.GSM_UCS2, msg.mode);
			Assert.Equal("你好, GSM", msg.msg);
			Assert.Equal(longText.ToString(0, 70), Read().msg);
		}

		[Fact]
		public void Gps()
		{
			byte[] data = new byte[128];
			Assert.Equal(GSM.GM_NOERROR, GSM.GM_GPS_Set_type(1));
			GSM.GM_GPS_Get_data(data);
			// Type 1 yields an RMC sentence and type 0 a GGA sentence. Reusing the buffer works
			// because each assertion checks only the prefix.
			Assert.StartsWith("$GPRMC,", Encoding.ASCII.GetString(data));
			Assert.Equal(GSM.GM_NOERROR, GSM.GM_GPS_Set_type(0));
			GSM.GM_GPS_Get_data(data);
			Assert.StartsWith("$GPGGA,", Encoding.ASCII.GetString(data));
		}
	}
}
