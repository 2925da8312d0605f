using System;
using System.Windows.Forms;

namespace ISD4003.My
{
	/// <summary>
	/// What Visual Basic's compiler generated for the My namespace: My.Computer, and the start
	/// that runs the startup form.
	/// </summary>
	internal static class MyProject
	{
		internal static readonly Microsoft.VisualBasic.Devices.Computer Computer = new Microsoft.VisualBasic.Devices.Computer();

		[STAThread]
		internal static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new ISD4003());
		}
	}
}
