/*
 * Writes a service's recovery options into the service control manager once installation is
 * committed. Before install runs, the caller sets FailCountResetTime and fills FailureActions. The
 * Committed handler reads both, copies the actions into an unmanaged array of SC_ACTION records,
 * points a SERVICE_FAILURE_ACTIONS record at that array and passes it to ChangeServiceConfig2. Any
 * failing native call throws a Win32Exception, and the finally block still frees the array and
 * closes the handles.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace FileMonitor
{
	/// <summary>
	/// Service installer that, once the service is installed, sets its recovery options (failure
	/// actions and the reset period of the failure count) in the service control manager.
	/// </summary>
	public class ServiceInstallerEx : ServiceInstaller
	{
		#region Native Declarations

		private const int SC_MANAGER_CONNECT = 0x0001;
		private const int SERVICE_CHANGE_CONFIG = 0x0002;
		private const int SERVICE_START = 0x0010;
		private const int SERVICE_CONFIG_FAILURE_ACTIONS = 2;

		/// <summary>
		/// Two 32-bit ints laid out in order, so each record takes 8 bytes, the element size that
		/// lpsaActions walks through.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct SC_ACTION
		{
			public int Type;
			public int Delay;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct SERVICE_FAILURE_ACTIONS
		{
			public int dwResetPeriod;
			public string lpRebootMsg;
			public string lpCommand;
			public int cActions;
			public IntPtr lpsaActions;
		}

		[DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		private static extern IntPtr OpenSCManager(string lpMachineName, string lpDatabaseName, int dwDesiredAccess);

		[DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		private static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName, int dwDesiredAccess);

		[DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
		private static extern bool ChangeServiceConfig2(IntPtr hService, int dwInfoLevel, ref SERVICE_FAILURE_ACTIONS lpInfo);

		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern bool CloseServiceHandle(IntPtr hSCObject);

		#endregion

		#region Private Declarations

		private int failCountResetTime;
		private List<FailureAction> failureActions = new List<FailureAction>();

		#endregion

		public ServiceInstallerEx()
		{
			// Committed fires after the whole installation has been committed, so the service
			// already exists when OpenService looks it up by ServiceName.
			Committed += ServiceInstallerEx_Committed;
		}

		/// <summary>
		/// Seconds without a failure after which the failure count is reset to zero.
		/// </summary>
		public int FailCountResetTime { get { return failCountResetTime; } set { failCountResetTime = value; } }

		/// <summary>
		/// The list itself is handed out for callers to fill, and its order is the order in which
		/// the recovery actions are written.
		/// </summary>
		public List<FailureAction> FailureActions { get { return failureActions; } }

		private void ServiceInstallerEx_Committed(object sender, InstallEventArgs e)
		{
			IntPtr scManager = OpenSCManager(null, null, SC_MANAGER_CONNECT);
			// The parameterless Win32Exception picks up the last Win32 error, which SetLastError =
			// true on the imports preserves.
			if (scManager == IntPtr.Zero)
				throw new Win32Exception();

			IntPtr service = IntPtr.Zero;
			IntPtr actions = IntPtr.Zero;
			try
			{
				// Restart actions need SERVICE_START beside SERVICE_CHANGE_CONFIG.
				service = OpenService(scManager, ServiceName, SERVICE_CHANGE_CONFIG | SERVICE_START);
				if (service == IntPtr.Zero)
					throw new Win32Exception();

				// Builds one contiguous block. With three actions and an 8-byte SC_ACTION, 24
				// bytes are allocated, and action i is written at offset i * 8.
				int size = Marshal.SizeOf(typeof(SC_ACTION));
				actions = Marshal.AllocHGlobal(size * failureActions.Count);
				for (int i = 0; i < failureActions.Count; i++)
				{
					SC_ACTION action = new SC_ACTION();
					// RecoverAction's values are those of SC_ACTION_TYPE.
					action.Type = (int)failureActions[i].Type;
					action.Delay = failureActions[i].Delay;
					// fDeleteOld is false because the block is newly allocated and holds no
					// earlier structure to release.
					Marshal.StructureToPtr(action, new IntPtr(actions.ToInt64() + i * size), false);
				}

				SERVICE_FAILURE_ACTIONS info = new SERVICE_FAILURE_ACTIONS();
				info.dwResetPeriod = failCountResetTime;
				info.cActions = failureActions.Count;
				info.lpsaActions = actions;

				if (!ChangeServiceConfig2(service, SERVICE_CONFIG_FAILURE_ACTIONS, ref info))
					throw new Win32Exception();
			}
			finally
			{
				// Runs on success and on every throw after the manager handle opened. The block
				// and the service handle are released only if they were obtained, and they are
				// released before the manager handle.
				if (actions != IntPtr.Zero)
					Marshal.FreeHGlobal(actions);
				if (service != IntPtr.Zero)
					CloseServiceHandle(service);
				CloseServiceHandle(scManager);
			}
		}
	}
}
