using System;
using System.Runtime.InteropServices;
using System.Text;

namespace GSMNet
{

	//定义发送结构体
	public class Encode_Msg
	{
		public string phoneNumber;
		public string time;
		public string msg;
		public int mode;
	}

	//定义接发送收短信的结构体
	//牵扯到了封组,使用时请转为非托管结构.
	[StructLayoutAttribute(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
	internal struct strEncode_Msg
	{
		//发送/接收短信号码
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 30)]
		public byte[] phoneNumber;
		//短信发送/接收日期
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 20)]
		public byte[] time;
		//发送/接收短信内容
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 161)]
		public byte[] msg;
		// 短信长度
		public byte dataLen;
		//短信编码方式
		//编码方式 
		//0: 7-bit Default Alphabet ("GSM") 
		//4 : 8-bit Data 
		//8 : UCS 2 ("16 - bit") 
		public byte mode;
	}
	//初始化Modem结构
	[StructLayoutAttribute(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
	internal struct SYSProfile
	{
		/// <summary>
		/// Size must match the native SYSProfile layout: up to eight PIN digits and a terminating
		/// zero; marshalling needs the array to be exactly this length.
		/// </summary>
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 9)]
		public byte[] PINCode;
		public int modemPort;
		public int hardware;
	}
	//C#封装
	public class GSM
	{

		#region 函数返回值定义
		public const int GM_NOERROR = 0;			//正常
		public const int GM_COMERROR = -1;			//串口错误
		public const int GM_TIMEOUT = -2;			//超时
		public const int GM_ERROR = -3;				//发送出错
		public const int GM_NOSMS = -4;				//没有短信
		public const int GM_NOREG = -5;				//模块未注册网络或信号弱
		public const int GM_INITERROR = -6;			//初始化失败
		public const int GM_BUSY = -7;				//忙
		public const int GM_LINKERROR = -31;			//模块连接错误
		public const int GM_NETERROR = -32;			//网络掉线
		#endregion

		//发送时编码方式和对应长度
		public const int GSM_7BIT = 0; //160个字
		public const int GSM_UCS2 = 8; //70个字

		private const int Phone_Len = 30;  //手机号码长度
		private const int Msg_Len = 161; //短信长度限制在160字符内
		private const int Time_Len = 20;    //时间长度

		/// <summary>
		/// Shared between calls; each send or receive rebuilds the arrays before use.
		/// </summary>
		private static strEncode_Msg sendMsg = new strEncode_Msg();
		private static strEncode_Msg recMsg = new strEncode_Msg();

		//获取DLL版本号
		[DllImport("GSMce.dll", EntryPoint = "GM_SYS_GetLibVersion")] //LONG WINAPI GM_SYS_GetLibVersion();
		private static extern int GM_SYS_GetLibVersion1();
		/// <summary>
		/// 获取DLL版本号
		/// </summary>
		/// <returns>DLL版本号</returns>
		public static string GM_SYS_GetLibVersion()
		{
			int version = GM_SYS_GetLibVersion1();
			// High byte is the major number, low byte is printed as two hex digits; e.g. 0x0123
			// gives "1.23".
			return (version >> 8) + "." + ((version & 0xff).ToString("X2"));
		}

		//获取DLL编译日期
		[DllImport("GSMce.dll", EntryPoint = "GM_SYS_GetLibDate")] //LONG WINAPI GM_SYS_GetLibDate(char *libDate);
		private static extern void GM_SYS_GetLibDate1(ref byte libDate);
		/// <summary>
		/// 获取DLL编译日期
		/// </summary>
		/// <returns>DLL编译日期</returns>
		public static string GM_SYS_GetLibDate()
		{
			byte[] str = new byte[Time_Len];
			GM_SYS_GetLibDate1(ref str[0]);

			// Only the first 11 bytes of the 20-byte buffer are decoded, so a longer date is cut
			// off.
			return System.Text.Encoding.Default.GetString(str, 0, 11);
		}

		//初始化modem
		[DllImport("GSMce.dll", EntryPoint = "GM_SYS_InitModem")] //LONG WINAPI GM_SYS_InitModem(SYSProfile sysProfile);
		private static extern int GM_SYS_InitModem1(SYSProfile sysProfile);
		/// <summary>
		/// 初始化Modem
		/// </summary>
		/// <param name="PinNum">4位或8位Pin码</param>
		/// <param name="modem">串口号</param>
		/// <returns>GM_NOERROR--正常初始化
		/// GM_INITERROR--初始化失败</returns>
		public static int GM_SYS_InitModem(string PinNum, int modem)
		{
			SYSProfile sys = new SYSProfile();
			// Nine bytes hold a 4- or 8-digit PIN plus a terminating zero; a longer PIN makes
			// Array.Copy throw.
			sys.PINCode = new byte[9];
			byte[] pin = Encoding.Default.GetBytes(PinNum);
			// A null PinNum throws in GetBytes before the native call is made.
			Array.Copy(pin, 0, sys.PINCode, 0, pin.Length);
			sys.modemPort = modem;

			return GM_SYS_InitModem1(sys);
		}

		//关闭Modem
		[DllImport("GSMce.dll", EntryPoint = "GM_SYS_CloseModem")] //LONG WINAPI GM_SYS_CloseModem(SHORT mode);
		private static extern int GM_SYS_CloseModem1(short mode);
		/// <summary>
		/// 关闭Modem
		/// </summary>
		/// <param name="mode">0：软件关闭；1：硬件关闭（切断电源）；2：模块不关闭，只关闭串口</param>
		/// <returns>返回 GM_NOERROR表示正常</returns>
		public static int GM_SYS_CloseModem(int mode)
		{
			// Only 0, 1 and 2 are described as modes; the int is narrowed to short to match the
			// native signature.
			return GM_SYS_CloseModem1((short)mode);
		}

		//检测Modem通讯状态,包括信号强度和网络通讯状态
		[DllImport("GSMce.dll")] //LONG WINAPI GM_SYS_CheckModemStatus();
		public static extern int GM_SYS_CheckModemStatus();

		//检测控制状态
		[DllImport("GSMce.dll")] //LONG WINAPI GM_SYS_CheckCmdStatus()
		public static extern int GM_SYS_CheckCmdStatus();

		//检查网络信号
		[DllImport("GSMce.dll")] //LONG WINAPI GM_SYS_CheckSignal(void);
		public static extern int GM_SYS_CheckSignal();

		//输出串口数据
		[DllImport("GSMce.dll")]
		public static extern void GM_GPS_Get_data(byte[] ByteResult);

		//GPS type设置
		[DllImport("GSMce.dll")] //LONG WINAPI GM_GPS_Set_type(int type);
		public static extern int GM_GPS_Set_type(int type);

		//检测SIM卡是否已注册
		[DllImport("GSMce.dll")] //LONG WINAPI GM_SYS_CheckReg();
		public static extern int GM_SYS_CheckReg();

		//获取Modem型号
		[DllImport("GSMce.dll", EntryPoint = "GM_SYS_GetModuleName")] //LONG WINAPI GM_SYS_GetModuleName(UCHAR *model)
		private static extern int GM_SYS_GetModuleName1(ref byte model);
		/// <summary>
		/// 获取Modem型号
		/// </summary>
		/// <returns>BQG-45I/B20年月日</returns>
		public static string GM_SYS_GetModuleName()
		{
			byte[] str = new byte[40];
			GM_SYS_GetModuleName1(ref str[0]);
			// The whole 40-byte buffer is decoded and padding zeros are trimmed from both ends.
			return System.Text.Encoding.Default.GetString(str, 0, 40).Trim(new char[] { '\0' });
		}

		//发送短信息
		[DllImport("GSMce.dll", EntryPoint = "GM_SMS_SendMsg")] //LONG WINAPI GM_SMS_SendMsg(strEncode_Msg strMsg);
		private static extern int GM_SMS_SendMsg1(strEncode_Msg strMsg);
		/// <summary>
		/// 发送短信息
		/// </summary>
		/// <param name="strMsg">短信结构体，即Encode_Msg</param>
		/// <returns>
		/// GM_NOERROR——成功
		/// GM_COMERROR--串口错误
		/// GM_TIMEOUT--超时
		/// GM_ERROR--发送出错
		/// </returns>
		public static int GM_SMS_SendMsg(Encode_Msg strMsg)
		{
			// Fresh zeroed buffers on every call, so no bytes from an earlier message are left
			// behind in the shared static struct.
			sendMsg.phoneNumber = new byte[Phone_Len];
			sendMsg.msg = new byte[Msg_Len];
			sendMsg.time = new byte[Time_Len];

			byte[] PhoneNum = Encoding.Default.GetBytes(strMsg.phoneNumber);
			Array.Copy(PhoneNum, 0, sendMsg.phoneNumber, 0, PhoneNum.Length);

			if (strMsg.mode == GSM.GSM_UCS2)
			{
				sendMsg.mode = GSM.GSM_UCS2;
				// 70 UCS-2 chars fill 140 bytes, which fits the 161-byte buffer and a byte-sized
				// dataLen.
				if (strMsg.msg.Length > 70)
				{
					// This trims the caller's object too, since strMsg is a reference and its msg
					// field is replaced.
					strMsg.msg = strMsg.msg.Substring(0, 70);
				}
				char[] msgUnicode = strMsg.msg.ToCharArray();
				for (int i = 0; i < msgUnicode.Length; i++)
				{
					// Each UTF-16 char is written big-endian, high byte first; e.g. 'A' (0x0041)
					// becomes 0x00, 0x41.
					sendMsg.msg[2 * i] = (byte)((msgUnicode[i] & 0xFF00) >> 8);
					sendMsg.msg[2 * i + 1] = (byte)(msgUnicode[i] & 0x00FF);
				}
				sendMsg.dataLen = (byte)(msgUnicode.Length * 2);
			}
			else
			{
				sendMsg.mode = GSM.GSM_7BIT;
				// 160 chars plus the 161-byte buffer leave one spare byte, so the text still ends
				// in a zero.
				if (strMsg.msg.Length > 160)
				{
					strMsg.msg = strMsg.msg.Substring(0, 160);
				}
				byte[] msgInfo = Encoding.Default.GetBytes(strMsg.msg);
				// A char may encode to more than one byte, so the bytes are counted, at most 160.
				int byteCount = Math.Min(msgInfo.Length, Msg_Len - 1);
				Array.Copy(msgInfo, 0, sendMsg.msg, 0, byteCount);
				sendMsg.dataLen = (byte)byteCount;
			}
			return GM_SMS_SendMsg1(sendMsg);
		}

		///读取SIM 卡中短消息
		[DllImport("GSMce.dll", EntryPoint = "GM_SMS_GetNewMsg")] //LONG WINAPI GM_SMS_GetNewMsg(strEncode_Msg *strMsg);
		private static extern int GM_SMS_GetNewMsg1(ref strEncode_Msg strMsg);
		/// <summary>
		/// 检测短信息并获取，注意仅供单线程模式，不然获取不彻底
		/// </summary>
		/// <param name="strMsg">短信结构体，即Encode_Msg</param>
		/// <returns>成功读取返回1，否则返回0</returns>
		public static int GM_SMS_GetNewMsg(ref Encode_Msg strMsg)
		{
			char[] recTmp = new char[80];
			recMsg.phoneNumber = new byte[Phone_Len];
			recMsg.msg = new byte[Msg_Len];
			recMsg.time = new byte[Time_Len];
			// recMsg is static and reused, so concurrent calls share one buffer; this is why the
			// method is single-threaded only.
			if (GM_SMS_GetNewMsg1(ref recMsg) != 0)
			{
				strMsg.phoneNumber = Encoding.Default.GetString(recMsg.phoneNumber, 0, Phone_Len).Trim(new char[] { '\0' });
				strMsg.time = Encoding.Default.GetString(recMsg.time, 0, Time_Len).Trim(new char[] { '\0' });
				if (recMsg.mode == GSM.GSM_UCS2)
				{
					strMsg.mode = GSM.GSM_UCS2;
					// Caps the count at 80 chars in recTmp and 80 byte pairs in the 161-byte
					// buffer, so an oversized dataLen cannot index past either array.
					int charCount = Math.Min(recMsg.dataLen / 2, Math.Min(recTmp.Length, recMsg.msg.Length / 2));
					for (int i = 0; i < charCount; i++)//recMsg.dataLen个byte
					{
						recTmp[i] = (char)((recMsg.msg[2 * i] << 8) + recMsg.msg[2 * i + 1]);
					}
					// Unfilled slots of recTmp stay '\0' and are trimmed; a message that is itself
					// longer than charCount is silently cut.
					strMsg.msg = (new string(recTmp)).Trim(new char[] { '\0' });
				}
				else
				{
					strMsg.mode = GSM.GSM_7BIT;
					// Always decodes the full 160 bytes and relies on trailing zeros being
					// trimmed; dataLen is not used here.
					strMsg.msg = System.Text.Encoding.Default.GetString(recMsg.msg, 0, 160).Trim(new char[] { '\0' });
				}
				return 1;
			}
			return 0;
		}
	}

}
