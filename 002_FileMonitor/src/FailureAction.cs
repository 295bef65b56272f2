/*
 * Holds one service recovery step as a pair of action type and delay, set through the constructor
 * or the two properties.
 */
using System;
using System.ServiceProcess;

namespace FileMonitor
{
	public class FailureAction
	{
		private RecoverAction type;
		private int delay;

		public FailureAction()
		{ }

		public FailureAction(RecoverAction actionType, int actionDelay)
		{
			type = actionType;
			delay = actionDelay;
		}

		public RecoverAction Type { get { return type; } set { type = value; } }
		public int Delay { get { return delay; } set { delay = value; } }
	}
}
