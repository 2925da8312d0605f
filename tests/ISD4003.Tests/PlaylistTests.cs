/*
 * Tests the form's start-up state, adding files, saving and opening playlists, and File > Exit.
 * Each click that opens a file dialog is preceded by Ui.NextFileDialog with the path to give, or
 * null for a cancelled dialog. Playlists are plain text with one path per line. Exit is tested in
 * a separate process driven by xdotool mouse clicks.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using Xunit;

namespace ISD4003.Tests
{
	public class PlaylistTests
	{
		[Fact]
		public void Start_ShowsTheFormWithTheMachinesSerialPorts()
		{
			Ui.Run(form =>
			{
				Assert.True(form.Visible);
				Assert.Equal("ISD4003 Voice Recorder Kit Demo", form.Text);
				// Both sides are sorted, so the order of the combo box items does not matter.
				Assert.Equal(SerialPort.GetPortNames().OrderBy(n => n), form.cmbCOM.Items.Cast<string>().OrderBy(n => n));
				Assert.Equal("None", form.TSCOM.Text);
			});
		}

		[Fact]
		public void Add_AddsThePickedFile_AndACancelledDialogAddsNothing()
		{
			string file = Ui.Wav("add", 1);
			Ui.Run(form =>
			{
				Ui.NextFileDialog(file);
				form.btnAdd.PerformClick();
				Assert.Equal(new[] { file }, form.cmbFiles.Items.Cast<string>());
				Assert.Equal(file, form.cmbFiles.Text);

				Ui.NextFileDialog(null);
				form.btnAdd.PerformClick();
				Assert.Single(form.cmbFiles.Items);
			});
		}

		[Fact]
		public void SavePlaylist_WritesOnePathPerLine_AndAnEmptyListWritesNothing()
		{
			// A Guid in "N" format gives a unique temp name; the file is read after Ui.Run
			// returns.
			string playlist = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ply");
			Ui.Run(form =>
			{
				var message = Ui.NextMessage();
				form.SavePlaylistToolStripMenuItem.PerformClick();
				Assert.Equal("Nothing is entered.", message());

				// The second path holds a space to show it stays whole on its own line.
				form.cmbFiles.Items.AddRange(new object[] { "/music/a.wav", "/music/b c.wav" });
				Ui.NextFileDialog(playlist);
				form.SavePlaylistToolStripMenuItem.PerformClick();
			});
			Assert.Equal(new[] { "/music/a.wav", "/music/b c.wav" }, File.ReadAllLines(playlist));
		}

		[Fact]
		public void OpenPlaylist_ReplacesTheListWithTheFilesLines()
		{
			string playlist = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ply");
			File.WriteAllLines(playlist, new[] { "/music/a.wav", "/music/b.wav" });
			Ui.Run(form =>
			{
				// An old entry is present first to show Open replaces the list rather than adding
				// to it.
				form.cmbFiles.Items.Add("/old.wav");
				Ui.NextFileDialog(playlist);
				form.OpenPlaylistToolStripMenuItem.PerformClick();
				Assert.Equal(new[] { "/music/a.wav", "/music/b.wav" }, form.cmbFiles.Items.Cast<string>());
			});
		}

		[Fact]
		public void FileExit_EndsTheProgram()
		{
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ISD4003.exe");
			// The program runs under mono in its own process so its end can be seen by
			// WaitForExit.
			using (var program = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false }))
			{
				try
				{
					// --sync makes xdotool wait until a window with that title exists; only the
					// first id is used if several match.
					string window = Xdotool("search --sync --name \"ISD4003 Voice Recorder Kit Demo\"").Split('\n')[0];
					// Clicks at fixed offsets inside the window: the first opens the File menu,
					// the second hits Exit, so a layout change moves them.
					Xdotool("mousemove --window " + window + " 30 15 click 1");
					Xdotool("mousemove --window " + window + " 60 82 click 1");
					Assert.True(program.WaitForExit(10000), "File > Exit did not end the program");
				}
				finally
				{
					// A still-running program is killed so a failed test leaves no process behind.
					if (!program.HasExited)
						program.Kill();
				}
			}
		}

		private static string Xdotool(string arguments)
		{
			using (var xdotool = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
			{
				// Output is read to the end before WaitForExit, since a full redirected pipe would
				// otherwise block the child.
				string output = xdotool.StandardOutput.ReadToEnd();
				xdotool.WaitForExit();
				return output.Trim();
			}
		}
	}
}
