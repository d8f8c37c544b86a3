/*
 * Command-line demo that opens the modem with a PIN and port, prints library and status details
 * and one GPS sentence, and sends each remaining argument as its own SMS. It then reads out every
 * new message and closes the modem. Arguments are positional: PIN, port, phone number, encoding
 * word, then the texts.
 */
using System;
using System.Text;
using GSMNet;

namespace GSMNet.Example
{
	//示例: 打开Modem, 检测, 读GPS, 收发短信, 关闭Modem
	public class Program
	{
		public static int Main(string[] args)
		{
			// Fewer than five arguments means there is no text to send. An unknown encoding word
			// is rejected before the modem is touched.
			if (args.Length < 5 || (args[3] != "7bit" && args[3] != "ucs2"))
			{
				Console.WriteLine("usage: <pin> <port> <phone> 7bit|ucs2 <text>...");
				return 1;
			}
			int mode = args[3] == "ucs2" ? GSM.GSM_UCS2 : GSM.GSM_7BIT;

			Console.WriteLine("version: " + GSM.GM_SYS_GetLibVersion());
			Console.WriteLine("date: " + GSM.GM_SYS_GetLibDate());
			// int.Parse throws on a non-numeric port rather than returning an error code.
			int nRet = GSM.GM_SYS_InitModem(args[0], int.Parse(args[1]));
			Console.WriteLine("GM_SYS_InitModem: " + nRet);
			if (nRet != GSM.GM_NOERROR)
			{
				return 1;
			}

			Console.WriteLine("module: " + GSM.GM_SYS_GetModuleName());
			Console.WriteLine("modem status: " + GSM.GM_SYS_CheckModemStatus());
			Console.WriteLine("command status: " + GSM.GM_SYS_CheckCmdStatus());
			Console.WriteLine("registration: " + GSM.GM_SYS_CheckReg());
			Console.WriteLine("signal: " + GSM.GM_SYS_CheckSignal());

			Console.WriteLine("GM_GPS_Set_type(1): " + GSM.GM_GPS_Set_type(1));
			byte[] gps = new byte[128];
			GSM.GM_GPS_Get_data(gps);
			// The buffer is read as a zero-terminated string. If no zero byte is found, IndexOf
			// gives -1 and all 128 bytes are printed.
			int end = Array.IndexOf(gps, (byte)0);
			Console.WriteLine("GPS: " + Encoding.ASCII.GetString(gps, 0, end < 0 ? gps.Length : end));

			//每段文字作为一条短信发送
			for (int i = 4; i < args.Length; i++)
			{
				Encode_Msg sms = new Encode_Msg { phoneNumber = args[2], msg = args[i], mode = mode };
				Console.WriteLine("GM_SMS_SendMsg: " + GSM.GM_SMS_SendMsg(sms));
			}

			//读取所有新短信
			Encode_Msg recv = new Encode_Msg();
			while (GSM.GM_SMS_GetNewMsg(ref recv) != 0)
			{
				Console.WriteLine(recv.phoneNumber + " " + recv.time + " mode " + recv.mode + ": " + recv.msg);
			}

			Console.WriteLine("GM_SYS_CloseModem: " + GSM.GM_SYS_CloseModem(0));
			return 0;
		}
	}
}
