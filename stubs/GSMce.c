/*
 * Stand-in for the modem vendor's GSMce.dll and the GSM/GPS modem behind it, neither of which
 * can be had here. stubs/GSMce.targets builds it as libGSMce.dll.so, the name .NET on Linux
 * probes for DllImport("GSMce.dll"). Sent messages loop back as new ones, the signal is full
 * (31) and the GPS has no fix. Its state is process-wide.
 */
#include <string.h>
#include <stdio.h>
#include <time.h>

#define GM_NOERROR 0
#define GM_COMERROR -1
#define GM_ERROR -3
#define GM_INITERROR -6
#define INBOX_MAX 16

typedef struct
{
	char PINCode[9];
	int modemPort;
	int hardware;
} SYSProfile;

typedef struct
{
	char phoneNumber[30];
	char time[20];
	char msg[161];
	unsigned char dataLen;
	unsigned char mode;
} strEncode_Msg;

static int modemOpen = 0;
static int gpsType = 0;
static strEncode_Msg inbox[INBOX_MAX];
static int inboxCount = 0;

int GM_SYS_GetLibVersion(void)
{
	return 0x0123;
}

int GM_SYS_GetLibDate(char *libDate)
{
	strcpy(libDate, __DATE__);
	return GM_NOERROR;
}

int GM_SYS_InitModem(SYSProfile sysProfile)
{
	if (sysProfile.modemPort < 1)
	{
		return GM_INITERROR;
	}
	modemOpen = 1;
	return GM_NOERROR;
}

int GM_SYS_CloseModem(short mode)
{
	if (mode < 0 || mode > 2)
	{
		return GM_ERROR;
	}
	modemOpen = 0;
	return GM_NOERROR;
}

int GM_SYS_CheckModemStatus(void)
{
	return modemOpen ? GM_NOERROR : GM_COMERROR;
}

int GM_SYS_CheckCmdStatus(void)
{
	return modemOpen ? GM_NOERROR : GM_COMERROR;
}

int GM_SYS_CheckReg(void)
{
	return modemOpen ? GM_NOERROR : GM_COMERROR;
}

int GM_SYS_CheckSignal(void)
{
	return modemOpen ? 31 : GM_COMERROR;
}

int GM_SYS_GetModuleName(unsigned char *model)
{
	if (!modemOpen)
	{
		return GM_COMERROR;
	}
	strcpy((char *)model, "STANDIN/" __DATE__);
	return GM_NOERROR;
}

/* Loops the message back: the inbox gets it as if just received from phoneNumber. */
int GM_SMS_SendMsg(strEncode_Msg strMsg)
{
	time_t now = time(NULL);

	if (!modemOpen)
	{
		return GM_COMERROR;
	}
	if (strMsg.phoneNumber[0] == '\0' || inboxCount == INBOX_MAX)
	{
		return GM_ERROR;
	}
	strftime(strMsg.time, sizeof strMsg.time, "%y/%m/%d,%H:%M:%S", localtime(&now));
	inbox[inboxCount++] = strMsg;
	return GM_NOERROR;
}

/* Gives the oldest new message and drops it from the inbox; 0 when there is none. */
int GM_SMS_GetNewMsg(strEncode_Msg *strMsg)
{
	if (!modemOpen || inboxCount == 0)
	{
		return 0;
	}
	*strMsg = inbox[0];
	inboxCount--;
	memmove(inbox, inbox + 1, inboxCount * sizeof inbox[0]);
	return 1;
}

/* 0: GGA, 1: RMC */
int GM_GPS_Set_type(int type)
{
	if (!modemOpen)
	{
		return GM_COMERROR;
	}
	if (type != 0 && type != 1)
	{
		return GM_ERROR;
	}
	gpsType = type;
	return GM_NOERROR;
}

/* One NMEA sentence of the kept type, with no fix, the current UTC time and its checksum. */
void GM_GPS_Get_data(unsigned char *byteResult)
{
	char body[80];
	unsigned char sum = 0;
	time_t now = time(NULL);
	struct tm *utc = gmtime(&now);
	char *c;

	byteResult[0] = '\0';
	if (!modemOpen)
	{
		return;
	}
	if (gpsType == 1)
	{
		strftime(body, sizeof body, "GPRMC,%H%M%S.00,V,,,,,,,%d%m%y,,,N", utc);
	}
	else
	{
		strftime(body, sizeof body, "GPGGA,%H%M%S.00,,,,,0,00,,,M,,M,,", utc);
	}
	for (c = body; *c; c++)
	{
		sum ^= (unsigned char)*c;
	}
	sprintf((char *)byteResult, "$%s*%02X", body, sum);
}
