/*
 * Lists four recovery choices: none, restart, reboot, or running a command.
 */
using System.Xml.Serialization;

namespace FileMonitor
{
	public enum RecoverAction
    {
        None,

        Restart,

        Reboot,

        RunCommand
    }
}
