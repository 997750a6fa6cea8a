/*
 * Starts the MDC library's port and waits until it opens, then runs the hidden controller form
 * until it closes and releases the port. Logging is configured first from the application settings
 * as a date-rolled file. Unhandled UI-thread exceptions are logged and shown in a message box.
 */
using System;

using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Core;

namespace SamsungMdcInterface
{
    static class Program
    {
        /// <summary>
        /// Logging
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(Program));

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Registered before Application.Run so exceptions on the form's thread reach the
            // handler.
            System.Windows.Forms.Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);

            ConfigureLog4Net();

            bool port_status = false;

            log.Debug("Starting MDC API");
            // There is no retry limit: the loop tries once per second until MDC_COMM_Start returns
            // true, and the form does not start before then.
            while (port_status != true)
            {
                port_status = MdcMethods.MDC_COMM_Start();
                System.Threading.Thread.Sleep(1 * 1000); // 1 second
            }
            log.Debug("MDC API Started");

            // A fixed 10-second pause between opening the port and creating the form that
            // registers the remoting service.
            System.Threading.Thread.Sleep(10 * 1000);   // wait 10 seconds

            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            System.Windows.Forms.Application.Run(new FormMdcController());

            // Reached only after Application.Run returns, when the form closes.
            log.Debug("Stopping MDC API");
            MdcMethods.MDC_COMM_Stop();
        }

        /// <summary>
        /// Handle exception in WinForm.
        /// </summary>
        /// <param name="sender">The control that the exception occurred on</param>
        /// <param name="e">Event arguments</param>
        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            log.Error("Unhandled exception", e.Exception);
            System.Windows.Forms.MessageBox.Show("Exception: " + e.Exception.ToString());
        }

        /// <summary>
        /// Gets the Log4Net log level from settings
        /// </summary>
        /// <returns>Returns the log level</returns>
        private static Level GetLogLevel()
        {
            Level logLevel = Level.Error;

            // The setting is lowercased first, so "Warning" and "WARN" both give Warn, and unknown
            // text falls to Error.
            switch (Settings.Default.LogLevel.ToLower())
            {
                case "debug":
                    logLevel = Level.Debug;
                    break;
                case "error":
                    logLevel = Level.Error;
                    break;
                case "warn":
                case "warning":
                    logLevel = Level.Warn;
                    break;
                case "fatal":
                    logLevel = Level.Fatal;
                    break;
                case "info":
                    logLevel = Level.Info;
                    break;
                case "off":
                    logLevel = Level.Off;
                    break;
                case "all":
                    logLevel = Level.All;
                    break;
                default:
                    logLevel = Level.Error;
                    break;
            }

            return logLevel;
        }

        private static void ConfigureLog4Net()
        {
            RollingFileAppender fileAppender = new RollingFileAppender();

            fileAppender.AppendToFile = true;
            // Rolls to a new file whenever the yyyyMMdd date changes and keeps at most 7 rolled
            // files.
            fileAppender.RollingStyle = RollingFileAppender.RollingMode.Date;
            fileAppender.DatePattern = "yyyyMMdd";
            fileAppender.MaxSizeRollBackups = 7;
            fileAppender.File = System.IO.Path.Combine(Settings.Default.LogDirectory, "MdcController.log");

            PatternLayout layout = new PatternLayout();
            layout.ConversionPattern = "%date{yyyy-MM-dd HH:mm:ss} %-5level %logger %message%newline";
            // ActivateOptions applies the layout and appender settings; they take effect only
            // after it runs.
            layout.ActivateOptions();
            fileAppender.Layout= layout;
            // The appender drops events below the configured level.
            fileAppender.Threshold = GetLogLevel();
            fileAppender.ActivateOptions();

            // Attaches the appender to the root logger so every ILog, MdcWrapper's included,
            // writes to this file.
            log4net.Config.BasicConfigurator.Configure(fileAppender);
        }
    }
}
