using System;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.WorkspaceDocumentation.Example
{
	/// <summary>
	/// The host's part: opens the workspace named by the first argument (none: no workspace open) and shows the dialog as TestStand's Tools menu does.
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			Engine engine = new Engine();
			if (args.Length > 0)
				engine.OpenWorkspaceFile(args[0]);
			new DocumentationForm(engine).ShowModalDialog(null);
		}
	}
}
