using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NationalInstruments.TestStand.WorkspaceDocumentation.Tests
{
	/// <summary>
	/// Does the host's part for the tests, each with a user application data folder of its own.
	/// </summary>
	public class TestHost : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own folder, and
		/// Dispose deletes it.
		/// </summary>
		public string mFolder = Path.Combine(Path.GetTempPath(), "wsdoc-" + Guid.NewGuid().ToString("N"));

		public TestHost()
		{
			Directory.CreateDirectory(mFolder);
			// On Unix, .NET's application data folder follows XDG_CONFIG_HOME. The variable is
			// process-wide, which is why parallel test runs are off.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", mFolder);
		}

		public void Dispose()
		{
			Directory.Delete(mFolder, true);
		}

		public static Engine NewEngine(bool openWorkspace)
		{
			Engine engine = new Engine();
			if (openWorkspace)
				engine.OpenWorkspaceFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Workspace", "Station.tsw"));
			return engine;
		}

		public static T Get<T>(object target, string field)
		{
			// Reads a private instance field by name, so renaming that field breaks tests only
			// when they run.
			return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		/// <summary>
		/// Runs the action and returns what it wrote to standard output.
		/// </summary>
		public static string Output(Action action)
		{
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			try
			{
				action();
			}
			finally
			{
				Console.SetOut(console);
			}
			return output.ToString();
		}

		public static void Invoke(object target, string handler)
		{
			// Calls the handler with the target as sender and empty event args.
			target.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new object[] { target, EventArgs.Empty });
		}

		/// <summary>
		/// Runs the action and closes the first modal window that it opens; returns that window's message, or else its title.
		/// </summary>
		public static string AnswerModal(Action action)
		{
			string seen = null;
			// Counted first, so the window the action opens is the form at this index.
			int openForms = Application.OpenForms.Count;
			// The Forms timer ticks on the UI thread while the modal window pumps messages, even
			// though action has not returned.
			Timer timer = new Timer();
			timer.Interval = 200;
			timer.Tick += delegate
			{
				if (Application.OpenForms.Count > openForms && seen == null)
				{
					Form form = Application.OpenForms[openForms];
					FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
					// A window without this private field reports its title instead.
					seen = message != null ? (string)message.GetValue(form) : form.Text;
					form.Close();
				}
			};
			timer.Start();
			action();
			timer.Stop();
			// Null when the action opened no window.
			return seen;
		}
	}
}
