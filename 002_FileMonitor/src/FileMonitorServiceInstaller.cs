/*
 * Registers the service with the installer framework. The RunInstaller attribute lets
 * AssemblyInstaller, used by Program's /i and /u, find this class. The service runs as
 * LocalSystem, starts automatically and gets six recovery steps, all restarts, added in the order
 * listed.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace FileMonitor
{
	[RunInstaller(true)]
	public class FileMonitorServiceInstaller : Installer
	{
		#region Private Declarations

		private ServiceProcessInstaller inst;
		private ServiceInstallerEx installer;

		#endregion

		#region Constructors
		public FileMonitorServiceInstaller()
		{
			inst = new ServiceProcessInstaller();
			inst.Account = ServiceAccount.LocalSystem;

			installer = new ServiceInstallerEx();
			installer.DisplayName = "LogFileMonitor";
			installer.StartType = ServiceStartMode.Automatic;
			installer.ServiceName = "LogFileMonitor";
			installer.FailCountResetTime = 86400;

			installer.FailureActions.Add(new FailureAction(RecoverAction.Restart, 180000));
			installer.FailureActions.Add(new FailureAction(RecoverAction.Restart, 180000));
			installer.FailureActions.Add(new FailureAction(RecoverAction.Restart, 180000));
			installer.FailureActions.Add(new FailureAction(RecoverAction.Restart, 60000));
			installer.FailureActions.Add(new FailureAction(RecoverAction.Restart, 120000));
			installer.FailureActions.Add(new FailureAction(RecoverAction.Restart, 0));

			// Both installers go into Installers, which the framework runs when this assembly is
			// installed or removed.
			Installers.Add(installer);
			Installers.Add(inst);
		}
		#endregion

	}
}
