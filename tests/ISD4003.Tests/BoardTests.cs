/*
 * Tests drive the ISD4003 form by setting its controls and clicking its buttons and menu items,
 * then check the serial port, the status text box and the message texts. A port must be chosen
 * first, by picking a list item or by typing a name and pressing Enter; record, play and the test
 * menu replies all depend on that port. Board instances are held in using blocks around each
 * Ui.Run, so they are disposed when the form's run ends.
 */
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ISD4003.Tests
{
	public class BoardTests
	{
		/// <summary>
		/// Both texts must match the form's message boxes character for character, since tests
		/// compare them with Assert.Equal.
		/// </summary>
		private const string Invalid = "Your COM port is invalid. Please edit or try another port!";
		private const string NoPort = "You must first select a COM port!";

		private static void Pick(ISD4003 form, string port)
		{
			form.cmbCOM.SelectedItem = port;
		}

		private static void TypeAndEnter(ISD4003 form, string port)
		{
			form.cmbCOM.Text = port;
			// OnKeyPress is protected on Control, so it is called through reflection with a
			// carriage return to act as Enter; the text is set first so the handler sees the typed
			// name.
			typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(form.cmbCOM, new object[] { new KeyPressEventArgs('\r') });
		}

		private static string Ask(ISD4003 form, ToolStripMenuItem item)
		{
			item.PerformClick();
			// Replies from the board arrive framed by dashes, such as "-0-", so the condition is
			// that the status ends with one; the whole status text is returned.
			Ui.WaitFor(() => form.txtStatus.Text.EndsWith("-"));
			return form.txtStatus.Text;
		}

		[Fact]
		public void PickingThePort_OpensIt()
		{
			using (new Board())
				Ui.Run(form =>
				{
					Pick(form, Board.Link);
					Assert.True(form.SerialPort1.IsOpen);
					Assert.Equal(Board.Link, form.TSCOM.Text);
				});
		}

		[Fact]
		public void TypingThePort_OpensIt_AndABadName_AnswersInvalid_AndTheProgramGoesOnWithNoPort()
		{
			using (var board = new Board())
				Ui.Run(form =>
				{
					TypeAndEnter(form, board.Path);
					Assert.True(form.SerialPort1.IsOpen);
					Assert.Equal(board.Path, form.TSCOM.Text);

					// NextMessage is called before the action that shows the box, and the function
					// it returns is called after.
					var message = Ui.NextMessage();
					TypeAndEnter(form, "/dev/no-such-port");
					Assert.Equal(Invalid, message());
					// The condition never holds, so this call ends only at its 0.6 limit; the port
					// and label checks come after it.
					Ui.WaitFor(() => false, 0.6);
					Assert.False(form.SerialPort1.IsOpen);
					Assert.Equal("None", form.TSCOM.Text);
				});
		}

		[Fact]
		public void APickedPortThatFailsToOpen_LeavesNoPortChosen()
		{
			Ui.Run(form =>
			{
				// The name is added first because setting SelectedItem to a value that is not
				// among Items selects nothing.
				form.cmbCOM.Items.Add("/dev/no-such-port");
				var message = Ui.NextMessage();
				Pick(form, "/dev/no-such-port");
				Assert.Equal(Invalid, message());
				Assert.Equal("None", form.TSCOM.Text);

				message = Ui.NextMessage();
				// Play answering NoPort shows the failed open left no port chosen.
				form.btnPlay.PerformClick();
				Assert.Equal(NoPort, message());
			});
		}

		[Fact]
		public void RecordPlayAndRec_WithNoPortChosen_AskForOne()
		{
			Ui.Run(form =>
			{
				// Each button gets its own NextMessage call, so every one of them must show the
				// message.
				foreach (var button in new[] { form.btnRecord, form.btnPlay, form.btnREC })
				{
					var message = Ui.NextMessage();
					button.PerformClick();
					Assert.Equal(NoPort, message());
				}
			});
		}

		[Fact]
		public void TestMenu_ShowsTheBoardsVersionAndMessageCount()
		{
			using (new Board())
				Ui.Run(form =>
				{
					Pick(form, Board.Link);
					Assert.Equal("-ISD4003 board stand-in 1.0-", Ask(form, form.BoardVersionToolStripMenuItem));
					Assert.Equal("-0-", Ask(form, form.MessageCountToolStripMenuItem));
				});
		}

		[Fact]
		public void Record_RecordsThePlaylistFromAddressZero()
		{
			string first = Ui.Wav("first", 1), second = Ui.Wav("second", 1);
			using (new Board())
				Ui.Run(form =>
				{
					Pick(form, Board.Link);
					form.cmbFiles.Items.AddRange(new object[] { first, second });
					form.btnRecord.PerformClick();
					// Addresses count up from 0 in list order: first goes to 0, second to 1, and
					// the count afterward is "-2-".
					Assert.Contains("Recording: " + first + " to address 0", form.txtStatus.Text);
					Assert.Contains("Recording: " + second + " to address 1", form.txtStatus.Text);
					Assert.EndsWith("Done!", form.txtStatus.Text);
					Assert.True(form.btnRecord.Enabled);
					Assert.Equal("-2-", Ask(form, form.MessageCountToolStripMenuItem));
				});
		}

		[Fact]
		public void Rec_RecordsTheChosenFileAtTheAddress_AndPlayPlaysIt()
		{
			string file = Ui.Wav("rec", 1);
			using (new Board())
				Ui.Run(form =>
				{
					Pick(form, Board.Link);
					form.txtREC.Text = "5";
					form.cmbFiles.Text = file;
					form.btnREC.PerformClick();
					// The status is replaced, not appended to: it starts with a line break, then
					// the recording line, then Done!.
					Assert.Equal("\r\nRecording: " + file + " to address 5\r\nDone!", form.txtStatus.Text);

					form.txtPlay.Text = "5";
					form.btnPlay.PerformClick();
					// Play's reply "-OK-" is the whole status, so waiting until the text is no
					// longer empty is enough.
					Ui.WaitFor(() => form.txtStatus.Text != "");
					Assert.Equal("-OK-", form.txtStatus.Text);
				});
		}

		[Fact]
		public void RecordAndRec_WithASilentBoard_EndWithNoAnswer()
		{
			string file = Ui.Wav("silent", 1);
			using (var board = new Board())
				Ui.Run(form =>
				{
					Pick(form, Board.Link);
					// Silence comes after Pick, so the port is already open when the board stops
					// answering.
					board.Silence();
					form.cmbFiles.Items.Add(file);
					form.btnRecord.PerformClick();
					Assert.Equal("\r\nNo answer from the board!", form.txtStatus.Text);
					Assert.True(form.btnRecord.Enabled);

					form.txtREC.Text = "1";
					form.cmbFiles.Text = file;
					form.btnREC.PerformClick();
					// REC still writes its recording line before reporting no answer.
					Assert.EndsWith(file + " to address 1\r\nNo answer from the board!", form.txtStatus.Text);
				});
		}

		[Fact]
		public void Rec_WithNoFileChosen_LeavesTheBoardIdle()
		{
			string file = Ui.Wav("rec", 1);
			using (new Board())
				Ui.Run(form =>
				{
					Pick(form, Board.Link);
					// The first click has an empty address and no file; the second, valid click
					// must still end with Done!, so the first left the board ready.
					form.txtREC.Text = "";
					form.btnREC.PerformClick();
					form.txtREC.Text = "0";
					form.cmbFiles.Text = file;
					form.btnREC.PerformClick();
					Assert.EndsWith("Done!", form.txtStatus.Text);
				});
		}
	}
}
