using System;
using System.Diagnostics;
using System.Security.Principal;
using System.ComponentModel;
using System.Runtime.InteropServices;


namespace DrariRen.DraveVo.MiddleLayer.Common
{
    public class UACHelper
    {
        // These constants are used by the SendMessage method and exists in WinUser.h in the SDK
        internal const int BCM_FIRST = 0x1600;      //Normal button
        /// <summary>
        /// 0x1600 + 0x000C gives 0x160C.
        /// </summary>
        internal const int BCM_SETSHIELD = (BCM_FIRST + 0x000C); //Elevated button

        // This will be directly imported from user32.dll

        [DllImport("user32", EntryPoint = "SendMessage")]
        public static extern UInt32 SendMessage(IntPtr hWnd, UInt32 msg, UInt32 wParam, UInt32 lParam);

        // Method to determine if the current logged-in user is Administrator
        public static bool IsAdmin
        {
            get
            {
                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(identity);
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }

        }

        // Method to add the shield to the button
        public static void AddShieldToButton(IntPtr buttonHandle)
        {
            // A non-zero lParam shows the shield icon on the button; zero removes it.
            SendMessage(buttonHandle, BCM_SETSHIELD, 0, 0xFFFFFFFF);
        }

        public static void RemoveShieldFromButton(IntPtr buttonHandle)
        {
            SendMessage(buttonHandle, BCM_SETSHIELD, 0, 0);
        }

        /// <summary>
        /// Starts the program and blocks until it exits; "runas" is used only when not already an
        /// administrator, so an admin caller gets no prompt.
        /// </summary>
        public static void StartElevated(string exeName, string args, bool createWindow)
        {
            // Create the ProcessStartInfo using "runas" to magic Vista into
            // giving us a Admin allowed process (after a prompt of course)

            ProcessStartInfo startInfo = new ProcessStartInfo();
            // Verb is honoured only with shell execute, which is why UseShellExecute must stay
            // true.
            startInfo.UseShellExecute = true;
            startInfo.WorkingDirectory = Environment.CurrentDirectory;
            startInfo.FileName = exeName;
            startInfo.Arguments = args;
            if (!IsAdmin)
            {
                startInfo.Verb = "runas";
            }
            if (!createWindow)
            {
                startInfo.CreateNoWindow = true;
                // CreateNoWindow is ignored with shell execute; the window style is what hides it.
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            }
            // A Win32Exception, such as a cancelled elevation prompt, is swallowed, so the caller
            // cannot tell the program did not run.
            try
            {
                Process p = System.Diagnostics.Process.Start(startInfo);
                p.WaitForExit();
                p.Close();
            }
            catch (Win32Exception Ex)
            {
                // Do nothing. Probably the user canceled the UAC window
            }
        }
        public static void StartElevated(string exeName, string args)
        {
            StartElevated(exeName, args, true);
        }

 

 
    }

}
