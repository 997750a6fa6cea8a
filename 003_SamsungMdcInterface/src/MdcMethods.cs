using System;
using System.Runtime.InteropServices;

namespace SamsungMdcInterface
{
    //*****************************************************************************
    public sealed class MdcMethods{
	    //*****************************************************************************
	    //* int MDC_COMM_Start(void)												  *
	    //*****************************************************************************
	    //* 설명 :		MDC 통신을 동작시킬 Port를 초기화한다				  *
	    //*****************************************************************************
	    //* Parameter																  *
	    //* - None																	  *
	    //*****************************************************************************
	    //* Return Value															  *
	    //*	0 : 오류 발생 															  *
	    //*	1 : 정상 Port 초기화														  *
	    //*****************************************************************************
		[DllImport("MDCCommApi.dll") ]
	    public static extern bool MDC_COMM_Start();

	    //*****************************************************************************
	    //* int MDC_COMM_Send(char *buff,int length)								  *
	    //*****************************************************************************
	    //* 설명 : 1. MDC Command(명령어)를 String 형식으로 전송                                                              *
	    //*          2. Set 명령은 전송 후 Response Message를 수신하여 준다.                                          *
        //*          3. Get 명령은 전송 후 Messege 처리 Function 에서 Response Message를 수신한다.             *
	    //*****************************************************************************
	    //* Parameter																  *
	    //* - buff : 사용자가 입력한 명령어(Command)									  *
	    //* - length : 명령어(Command)의 전체 길이									  *
	    //*****************************************************************************
	    //* Return Value															  *
	    //*	Error message define on Return value table. 							  *
	    //*****************************************************************************
		[DllImport("MDCCommApi.dll") ]
	    public static extern int MDC_COMM_Send([MarshalAs (UnmanagedType.LPArray)] byte[] buff, int length);

	    //*****************************************************************************
	    //* int MDC_COMM_Stop(void)													  *
	    //*****************************************************************************
	    //* 설명 :		MDC 통신을 종료시킬 Port를 반환한다.				  *
	    //*****************************************************************************
	    //* Parameter																  *
	    //* - None																	  *
	    //*****************************************************************************
	    //* Return Value															  *
	    //*	0 : 사용중인 Port 없음													  *
	    //*	1 : 정상 Port 반환														  *
	    //*****************************************************************************
		[DllImport("MDCCommApi.dll") ]
	    public static extern bool MDC_COMM_Stop();
    }
    //*****************************************************************************

    //*****************************************************************************
    public sealed class MDCSource{
	    // Input Source
        public const byte None = 0x00;
        /// <summary>
        /// Byte values the display uses for its inputs. They go out as the data byte of a Source
        /// command and come back at reply byte 4.
        /// </summary>
        public const byte PC = 0x14;
        public const byte BNC = 0x1E;
        public const byte DVI = 0x18;
        public const byte AV = 0x0C;
        public const byte SVideo = 0x04;
        public const byte Component = 0x08;

        /// <summary>
        /// MagicNet is the only source on which PIPOn sends anything, and the only one on which
        /// volume replies do not force a mute.
        /// </summary>
        public const byte MagicNet = 0x20;
        public const byte HDMI = 0x21;
        public const byte TV = 0x30;
        public const byte DTV = 0x40;

        /// <summary>
        /// Private constructor: the class only holds constants.
        /// </summary>
        private MDCSource()
        {
        }
    }
    //*****************************************************************************

    //*****************************************************************************
    public sealed class MDCCommand{
        // Command
        public const byte Source = 0x14;
        /// <summary>
        /// Command bytes go first in every send buffer and appear at reply byte 3. WndProc matches
        /// them as case labels, so they must stay compile-time constants.
        /// </summary>
        public const byte Volume = 0x12;
        public const byte Mute = 0x13;
        public const byte OSD = 0x70;
        public const byte MagicNetPIP = 0xE0;
        public const byte ScreenOnOff = 0xF9;
    }
    //*****************************************************************************

    //*****************************************************************************
    public sealed class COMM_MSG{
        /// <summary>
        /// Stays 0 until the form constructor registers the window message, so WndProc must not
        /// rely on it earlier.
        /// </summary>
        public static int MDC_COMM_MSG;
        /// <summary>
        /// Windows' first private message id. The form also accepts WM_USER + 600.
        /// </summary>
        public static int WM_USER = 0x0400;
    }
    //*****************************************************************************
}
