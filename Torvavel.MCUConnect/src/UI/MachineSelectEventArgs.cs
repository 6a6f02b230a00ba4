/*
 * Passes the chosen machine connection to selection handlers; only this assembly can create
 * instances.
 */
using System;

namespace Torvavel.MCUConnect.UI {
	/// <summary>
	/// Argument for OnMachineSelect event
	/// </summary>
	public class MachineSelectEventArgs: EventArgs {
		public MachineConnection Connection { get; private set; }

		internal MachineSelectEventArgs(MachineConnection connection) {
			Connection = connection;
		}
	}
}
