/*
 * Runs a hidden, minimized window that hosts MdcWrapper as a remoting singleton on local TCP port
 * 8085. It keeps that singleton's source, volume and PIP state in step with window messages whose
 * WParam points at MDC data. The Load handler registers the channel and the service and gets a
 * proxy. WndProc then reads each matching message's command byte and updates the wrapper through
 * that proxy. The constructor must register the library's message id before such messages arrive,
 * because WndProc compares against the id it stores.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

using DrariRen.DraveVo.MiddleLayer.Common;

namespace SamsungMdcInterface
{
    public class FormMdcController : Form 
    {
        /// <summary>
        /// Proxy to the remoted singleton, assigned only in the Load handler, so WndProc's updates
        /// need Load to have run.
        /// </summary>
        MdcWrapper m_MdcWrapper;

        System.ComponentModel.IContainer components;

        [DllImport("User32.dll")]
        public static extern int RegisterWindowMessage([MarshalAs(UnmanagedType.LPStr)] string s);

        public FormMdcController()
        {
            this.InitializeComponent();

            // MDC.cs에 있는 Method에 대한 Extern을 CS 파일에서 사용하기 위해서는 inportlib.h에 정의 된 MDCCommApi.dll에 대한
            // 추가적인 정보가 필요하다.  이러한 정보는 Window 장치에서 제공하는 라이브러리의 특정 Message를 WinProc 에
            // Hooking하여 사용된다.
            COMM_MSG.MDC_COMM_MSG = RegisterWindowMessage("MSG_MDC_COMM");
        }

        protected override void WndProc(ref System.Windows.Forms.Message message)
        {
            // Accepts both the registered id and WM_USER + 600, that is 0x0400 + 600 = 1624.
            if((message.Msg == COMM_MSG.MDC_COMM_MSG)||(message.Msg == (COMM_MSG.WM_USER + 600)))
            {
                // Copies the size of an IntPtr plus one bytes from the address in WParam. That is
                // 4 + 1 = 5 bytes in a 32-bit process or 9 in a 64-bit one, enough to reach
                // buff[3] and buff[4].
                int length = Marshal.SizeOf(message.WParam);
                length = length + 1;
				byte[] buff = new Byte[length];
				Marshal.Copy(message.WParam, buff, 0, length);
                byte cmd = buff[3];
                switch(cmd)
                {   
                    case MDCCommand.Mute:
                        break;
                    case MDCCommand.Source:
                        // Only records the reported source, which the Volume case below and PIPOn
                        // test against MagicNet.
                        m_MdcWrapper.CurrentSource = buff[4];
                        break;
                    case MDCCommand.MagicNetPIP:
                        // A value of 0x01 sets PipOn and the volume to 0x19; any other value
                        // clears PipOn and mutes.
                        if (buff[4] == 0x01)
                        {
                            m_MdcWrapper.PipOn = true;
                            m_MdcWrapper.SetVolume(0x19);
                        }
                        else
                        {
                            m_MdcWrapper.PipOn = false;
                            m_MdcWrapper.SetVolume(0x00);
                        }
                        break;
                    case MDCCommand.Volume:
                        m_MdcWrapper.CurrentVolume = buff[4];
                        // Outside the MagicNet source, each reported volume is stored and then
                        // answered by muting.
                        if (m_MdcWrapper.CurrentSource !=  MDCSource.MagicNet)
                        {
                            m_MdcWrapper.SetVolume(0x00);
                        }
                        break;
                }
            }

            // Every message, matched or not, still goes to the base handler.
            base.WndProc(ref message);
        }

        private void FormMdcController_Load(object sender, EventArgs e)
        {
            // Create and register a TcpChannel on port 8085 to exchange data with local callers.
            System.Collections.IDictionary channelProperties = new System.Collections.Hashtable();
            channelProperties["port"] = 8085;
            // The channel accepts only connections from the local machine.
            channelProperties["rejectRemoteRequests"] = true;

            BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
            serverProvider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;

            TcpChannel chan = new TcpChannel(channelProperties, null, serverProvider);
            ChannelServices.RegisterChannel(chan, false);
            
            // All callers share one MdcWrapper, created on first use; its constructor queries the
            // display's source and volume.
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(MdcWrapper),
            "HardwareController", WellKnownObjectMode.Singleton);

            // Proxy to that same singleton, so state set by WndProc is what remote callers see.
            m_MdcWrapper = (MdcWrapper)Activator.GetObject(
                typeof(IHardwareController),
                "tcp://localhost:8085/HardwareController");
        }

        /// <summary>clean up any resources being used.</summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // FormMdcController
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(70, 61);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "FormMdcController";
            this.Text = "Samsung MDC Controller";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Load += new System.EventHandler(this.FormMdcController_Load);
            this.ResumeLayout(false);
        }
    }

}
