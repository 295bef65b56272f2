using System;
using System.Collections;
using System.Configuration.Install;
using System.ServiceProcess;
using System.Windows.Forms;

namespace FileMonitor
{
	static class Program
	{
		static void Main(string[] args)
		{
			ServiceBase[] ServicesToRun;

			if (args.Length == 0)
			{
				ServicesToRun = new ServiceBase[] { new FileMonitorService() };
				ServiceBase.Run(ServicesToRun);
			}
			else
			{
				switch (args[0])
				{
					case "/*":
						Console.WriteLine("/d - console");
						Console.WriteLine("/i - install");
						Console.WriteLine("/u - remove");
						// ReadLine keeps the console open until Enter is pressed, so the text can
						// be read.
						Console.ReadLine();
						break;
					case "/d":
						{
							Console.Clear();
							Console.WriteLine("'X' to quit ,'C' to clear");
							FileMonitorService ErrorLogMonParser = new FileMonitorService();
							// StartService calls OnStart directly, since no service manager drives
							// this process.
							ErrorLogMonParser.StartService();
							while (true)
							{
								ConsoleKeyInfo Key = Console.ReadKey(true);

								if (Key.Key == ConsoleKey.X)
									break;
								else
									if (Key.Key == ConsoleKey.C)
										Console.Clear();
							}
							// Stopping the service object runs its OnStop, which takes the lock
							// and makes the final Settings calls.
							ErrorLogMonParser.Stop();
						}
						break;
					case "/i":
					case "/u":
						bool Install = args[0] == "/i";
						string status = "";
						// Install and Commit share this state dictionary.
						IDictionary savedState = new System.Collections.Hashtable();
						try
						{
							status = "FileMonitorService is installed.";
							string[] CmdLine = { "/LogFile=ProgramInstall.log" };
							AssemblyInstaller ProjectInstaller = new AssemblyInstaller(
								"LogFileMonitor.exe", CmdLine);
							if (Install)
							{
								ProjectInstaller.UseNewContext = true;
								ProjectInstaller.Install(savedState);
								ProjectInstaller.Commit(savedState);
							}
							else
							{
								// Removal sets its own InstallContext from a log path and the same
								// command line.
								ProjectInstaller.Context = new InstallContext("Install.log", CmdLine);
								ProjectInstaller.Uninstall(null);
							}
							if (Install)
							{
								MessageBox.Show(status, "Installation",
									MessageBoxButtons.OK);
							}
							else
							{
								MessageBox.Show("LogFileMonitorService is removed.",
									"Removal", MessageBoxButtons.OK);
							}
						}
						catch
						{
							// An exception from either path lands here, and only the error box is
							// shown.
							if (Install)
							{
								MessageBox.Show("Error installing LogFileMonitorService.",
									"Installation error", MessageBoxButtons.OK);
							}
							else
							{
								MessageBox.Show("Error removing LogFileMonitorService.",
									"Removal error", MessageBoxButtons.OK);
							}
						}
						break;
					default:
						Console.WriteLine("Run with key \"/*\" for help.");
						Console.ReadLine();
						break;
				}
			}
		}
	}
}
