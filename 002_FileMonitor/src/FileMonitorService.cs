/*
 * Runs as a Windows service that loads settings, prepares the monitored files and then calls the
 * settings' send methods on a timer. OnStart builds everything and starts the timer. Each tick and
 * OnStop take the same Locker, so their calls on Settings never overlap. A null Settings marks a
 * start that failed. WriteLog writes timestamped lines through Trace.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using System.Timers;
using System.Xml.Serialization;
using System.Globalization;
using System.Configuration.Install;
using System.Windows.Forms;

namespace FileMonitor
{
    public class FileMonitorService : ServiceBase
    {
        private IContainer components;

        private System.Timers.Timer TimeIntervalBeetwenSendingMessage = new System.Timers.Timer();
        private Config Settings;

        /// <summary>
        /// Shared by the timer handler and OnStop, so their calls on Settings run one at a time.
        /// </summary>
        private object Locker = new object();
		private static CultureInfo Culture = new CultureInfo("ru-Ru");
		

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "LogFileMonitorService";
        }

        public FileMonitorService()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Public entry so Program's console mode can run the start logic without the service
        /// manager.
        /// </summary>
        public void StartService()
        {
            OnStart(null);
        }

        protected override void OnStart(string[] args)
        {
			WriteLog("Service started");
			Settings = Config.LoadConfig();
			// On a failed start Settings is null, so the OnStop that follows skips sending and
			// saving offsets.
			if (Settings == null)
            {
				WriteLog("Service not started\n");
                Stop();
                return;
            }
			// Timer.Interval must be above zero, so start is refused and Settings is cleared.
			if (Settings.TimeIntervalBeetwenSendMessage == 0)
			{
				Settings.SendAdminMail("Service not started", "Don't set time interval beetwen sending message\n");
				Settings = null;
				WriteLog("Not set time between sending of messages");
				Stop();
				return;
			}

			// The setting is in seconds and Timer.Interval is in milliseconds, so for example 60
			// becomes 60000.
			TimeIntervalBeetwenSendingMessage.Interval = Settings.TimeIntervalBeetwenSendMessage * 1000;
			TimeIntervalBeetwenSendingMessage.Elapsed += TimeIntervalBeetwenSendingMessage_Elapsed;

            // Initialize runs before the timer starts, so no tick can reach Settings while it is
            // being set up.
            Settings.Initialize();
			Settings.SendAdminMail("Service started successfully", "Service started successfully\n");
			TimeIntervalBeetwenSendingMessage.Start();
		}

		protected override void OnStop()
        {
			// Stops the ticks and waits for a running one, so the last send and save run alone.
			TimeIntervalBeetwenSendingMessage.Stop();
			lock (Locker)
			{
				if (Settings != null)
				{
					Settings.SendMessage();
					Settings.SendAdminMail("Service stopped", "Service stopped\n");
					Settings.SaveOffset();
				}
			}
			WriteLog("Service stopped");
        }

        private void TimeIntervalBeetwenSendingMessage_Elapsed(object source, EventArgs e)
        {
            lock (Locker)
            {
                Settings.SendMessage();
                Settings.SendAdminMail("", "");
            }
        }

		public static void WriteLog(string Message)
		{
			Trace.WriteLine(DateTime.Now.ToString(Culture) + " " + Message);
		}
	}
}
