using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ISD4003.Tests
{
	/// <summary>Runs the form as Main does, on its own UI thread, and answers its modal windows.</summary>
	internal static class Ui
	{
		internal static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);

		/// <summary>Shows the form and runs job once it is shown; rethrows what job or the form's handlers throw.</summary>
		internal static void Run(Action<ISD4003> job)
		{
			Exception error = null;
			ThreadExceptionEventHandler caught = (s, e) => error = error ?? e.Exception;
			var thread = new Thread(() =>
			{
				Application.ThreadException += caught;
				var form = new ISD4003();
				form.Shown += (s, e) =>
				{
					try { job(form); }
					catch (Exception ex) { error = error ?? ex; }
					form.SerialPort1.Close();
					Application.ExitThread();
				};
				Application.Run(form);
				Application.ThreadException -= caught;
			}) { IsBackground = true };
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "the form did not finish within a minute");
			if (error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
		}

		/// <summary>Starts a timer that hands the next modal window to answer; call it before the click that opens one.</summary>
		internal static void OnNextDialog(Action<Form> answer)
		{
			var timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal && !(f is ISD4003));
				if (dialog == null)
					return;
				timer.Dispose();
				answer(dialog);
			};
			timer.Start();
		}

		/// <summary>Closes the next message box after half a second, as a user who reads it; the returned function gives its text, or null while none was shown.</summary>
		internal static Func<string> NextMessage()
		{
			string text = null;
			OnNextDialog(box =>
			{
				WaitFor(() => false, 0.5);
				text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
				((Button)box.AcceptButton).PerformClick();
			});
			return () => text;
		}

		/// <summary>Fills the next file dialog with path and accepts it, or cancels it when path is null.</summary>
		internal static void NextFileDialog(string path)
		{
			OnNextDialog(dialog =>
			{
				if (path == null)
				{
					((Button)dialog.CancelButton).PerformClick();
					return;
				}
				dialog.ActiveControl.Text = path;
				((Button)dialog.AcceptButton).PerformClick();
			});
		}

		/// <summary>Lets the form run until done holds, for at most the given seconds.</summary>
		internal static void WaitFor(Func<bool> done, double seconds = 3)
		{
			var clock = Stopwatch.StartNew();
			while (!done() && clock.Elapsed.TotalSeconds < seconds)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		/// <summary>Writes a silent mono 8-bit WAV file of the given seconds at 8000 samples a second.</summary>
		internal static string Wav(string name, int seconds)
		{
			string path = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N") + ".wav");
			int size = 8000 * seconds;
			using (var w = new BinaryWriter(File.Create(path)))
			{
				w.Write("RIFF".ToCharArray()); w.Write(36 + size); w.Write("WAVE".ToCharArray());
				w.Write("fmt ".ToCharArray()); w.Write(16); w.Write((short)1); w.Write((short)1);
				w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
				w.Write("data".ToCharArray()); w.Write(size); w.Write(Enumerable.Repeat((byte)128, size).ToArray());
			}
			return path;
		}

		private static string FindRoot(string dir)
		{
			while (!File.Exists(Path.Combine(dir, "ISD4003.csproj")))
				dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
			return dir;
		}
	}

	/// <summary>The board stand-in, stubs/board.py, with its serial end linked to Link so that it shows in the COM port list.</summary>
	internal sealed class Board : IDisposable
	{
		internal const string Link = "/dev/ttyUSB90";
		private readonly Process process;
		internal readonly string Path;

		internal Board()
		{
			process = Process.Start(new ProcessStartInfo("python3", "stubs/board.py " + Link)
			{
				WorkingDirectory = Ui.Root,
				UseShellExecute = false,
				RedirectStandardOutput = true
			});
			Path = process.StandardOutput.ReadLine();
		}

		internal void Silence()
		{
			Process.Start("kill", "-STOP " + process.Id).WaitForExit();
		}

		public void Dispose()
		{
			Process.Start("kill", "-CONT " + process.Id).WaitForExit();
			Process.Start("kill", process.Id.ToString()).WaitForExit();
			process.WaitForExit();
		}
	}
}
