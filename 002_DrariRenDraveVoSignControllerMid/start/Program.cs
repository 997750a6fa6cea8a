using System;
using System.Threading;
using log4net;
using DrariRen.DraveVo.MiddleLayer.Common;
using DrariRen.DraveVo.SignController.MiddleLayer;

namespace DrariRen.DraveVo.SignController.Start
{
    /// <summary>
    /// Starts the sign controller: loads the settings, reports its status and worker exceptions
    /// to the console and the log, and runs it until Ctrl+C (SIGINT).
    /// </summary>
    static class Program
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(Program));

        static void Main()
        {
            // The settings must be loaded before SignController.Instance is first touched: its
            // static constructor reads the server address and the player configuration.
            Settings.Application.Type = ApplicationType.SignController;
            Settings.LoadSettings(typeof(Settings));

            MiddleLayer.SignController controller = MiddleLayer.SignController.Instance;
            controller.PlayerStatus += delegate (SignControllerStatusEventArgs e)
            {
                Console.WriteLine("{0:yyyy-MM-dd HH:mm:ss} {1}", DateTime.Now, e.Message);
                log.Info(e.Message);
            };
            controller.ThreadException += delegate (WorkerThreadExceptionEventArgs e)
            {
                Console.Error.WriteLine("{0:yyyy-MM-dd HH:mm:ss} {1}", DateTime.Now, e.Exception);
                log.Error("Worker thread exception.", e.Exception);
            };

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += delegate (object sender, ConsoleCancelEventArgs e)
            {
                e.Cancel = true;
                stop.Set();
            };
            // Start blocks while the player registers, so it runs beside the wait for the stop.
            new Thread(controller.Start) { IsBackground = true }.Start();
            stop.WaitOne();
            controller.Stop();
        }
    }
}
