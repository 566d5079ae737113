/*
 * Runs the MqttMonitor main window in an STA message loop, as Windows Forms requires.
 */
using System;
using System.Windows.Forms;

namespace MqttMonitor
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new MqttMonitor());
		}
	}
}
