/*
 * Runs a Windows Forms front end that drives a voice recorder board over a serial port and plays
 * audio files in an embedded Windows Media Player. Choosing or typing a COM port opens the port
 * and starts a 200 ms timer. That timer is the only place replies are read and queued commands are
 * sent. Buttons and menu items put STX/ETX-framed commands into a one-slot buffer (txbuffer plus
 * txpending), and the timer writes it on its next tick. Record, REC and WaitForOK spin on
 * Application.DoEvents so that timer ticks keep running while they wait for the OK reply or for
 * the player to finish. The file list can be saved to or loaded from a playlist file that holds
 * one path per line.
 */
using System;
 using System.Collections.Generic;
 using System.ComponentModel;
 using System.Diagnostics;
 using System.Drawing;
 using System.IO;
 using System.IO.Ports;
 using System.Linq;
 using System.Windows.Forms;
 using Microsoft.VisualBasic;
 using Microsoft.VisualBasic.CompilerServices;
 using ISD4003.My;

namespace ISD4003
{
	[global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
	public class ISD4003 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Holds SerialPort1 and tmrUART, which are both created with this container, so Dispose
		/// releases the port and the timer along with it.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// These backing fields sit behind the property setters further down, and those setters
		/// attach and detach event handlers.
		/// </summary>
		private System.Windows.Forms.ComboBox withEventsField_cmbCOM;
		private System.Windows.Forms.Button withEventsField_btnAdd;
		private System.Windows.Forms.Button withEventsField_btnRecord;
		private System.Windows.Forms.Timer withEventsField_tmrUART;
		private System.Windows.Forms.Button withEventsField_btnPlay;
		private System.Windows.Forms.Button withEventsField_btnREC;
		private System.Windows.Forms.ToolStripMenuItem withEventsField_OpenPlaylistToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem withEventsField_SavePlaylistToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem withEventsField_ExitToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem withEventsField_BoardVersionToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem withEventsField_MessageCountToolStripMenuItem;
		
		[System.Diagnostics.DebuggerNonUserCode()]
		public ISD4003()
		{
			// The Load handler is attached before InitializeComponent, so it fires once the form
			// is shown, after all controls exist.
			Load += new System.EventHandler(ISD4003_Load);
			InitializeComponent();
		}
		
		[System.Diagnostics.DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing && components != null)
				{
					components.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Builds and lays out the controls. tmrUART gets a 200 ms interval but is not enabled
		/// here; only a successful port open in the COM handlers starts it. The player's ActiveX
		/// state comes from the form's resources.
		/// </summary>
		[System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ISD4003));
			SerialPort1 = new System.IO.Ports.SerialPort(components);
			StatusStrip1 = new System.Windows.Forms.StatusStrip();
			ToolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
			TSCOM = new System.Windows.Forms.ToolStripStatusLabel();
			GroupBox1 = new System.Windows.Forms.GroupBox();
			btnREC = new System.Windows.Forms.Button();
			txtPlay = new System.Windows.Forms.TextBox();
			btnPlay = new System.Windows.Forms.Button();
			btnRecord = new System.Windows.Forms.Button();
			cmbCOM = new System.Windows.Forms.ComboBox();
			cmbFiles = new System.Windows.Forms.ComboBox();
			btnAdd = new System.Windows.Forms.Button();
			OFD1 = new System.Windows.Forms.OpenFileDialog();
			AxWindowsMediaPlayer1 = new AxWMPLib.AxWindowsMediaPlayer();
			txtStatus = new System.Windows.Forms.TextBox();
			tmrUART = new System.Windows.Forms.Timer(components);
			txtREC = new System.Windows.Forms.TextBox();
			MenuStrip1 = new System.Windows.Forms.MenuStrip();
			FileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			OpenPlaylistToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			SavePlaylistToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			ExitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			SaveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
			OpenFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			TestToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			BoardVersionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			MessageCountToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			StatusStrip1.SuspendLayout();
			GroupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)AxWindowsMediaPlayer1).BeginInit();
			MenuStrip1.SuspendLayout();
			this.SuspendLayout();
			//
			// StatusStrip1
			//
			StatusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { ToolStripStatusLabel1, TSCOM });
			StatusStrip1.Location = new System.Drawing.Point(0, 304);
			StatusStrip1.Name = "StatusStrip1";
			StatusStrip1.Size = new System.Drawing.Size(704, 22);
			StatusStrip1.TabIndex = 1;
			StatusStrip1.Text = "StatusStrip1";
			//
			// ToolStripStatusLabel1
			//
			ToolStripStatusLabel1.Name = "ToolStripStatusLabel1";
			ToolStripStatusLabel1.Size = new System.Drawing.Size(64, 17);
			ToolStripStatusLabel1.Text = "COM PORT:";
			//
			// TSCOM
			//
			TSCOM.Name = "TSCOM";
			TSCOM.Size = new System.Drawing.Size(32, 17);
			TSCOM.Text = "None";
			//
			// GroupBox1
			//
			GroupBox1.Controls.Add(btnREC);
			GroupBox1.Controls.Add(txtPlay);
			GroupBox1.Controls.Add(btnPlay);
			GroupBox1.Controls.Add(btnRecord);
			GroupBox1.Controls.Add(cmbCOM);
			GroupBox1.Location = new System.Drawing.Point(39, 32);
			GroupBox1.Name = "GroupBox1";
			GroupBox1.Size = new System.Drawing.Size(146, 235);
			GroupBox1.TabIndex = 2;
			GroupBox1.TabStop = false;
			//
			// btnREC
			//
			btnREC.Location = new System.Drawing.Point(25, 176);
			btnREC.Name = "btnREC";
			btnREC.Size = new System.Drawing.Size(70, 29);
			btnREC.TabIndex = 4;
			btnREC.Text = "REC";
			btnREC.UseVisualStyleBackColor = true;
			//
			// txtPlay
			//
			txtPlay.Location = new System.Drawing.Point(101, 140);
			txtPlay.Name = "txtPlay";
			txtPlay.Size = new System.Drawing.Size(25, 20);
			txtPlay.TabIndex = 3;
			txtPlay.Text = "1";
			//
			// btnPlay
			//
			btnPlay.Location = new System.Drawing.Point(25, 126);
			btnPlay.Name = "btnPlay";
			btnPlay.Size = new System.Drawing.Size(70, 34);
			btnPlay.TabIndex = 2;
			btnPlay.Text = "PLAY";
			btnPlay.UseVisualStyleBackColor = true;
			//
			// btnRecord
			//
			btnRecord.Location = new System.Drawing.Point(21, 73);
			btnRecord.Name = "btnRecord";
			btnRecord.Size = new System.Drawing.Size(103, 36);
			btnRecord.TabIndex = 1;
			btnRecord.Text = "Record";
			btnRecord.UseVisualStyleBackColor = true;
			//
			// cmbCOM
			//
			cmbCOM.FormattingEnabled = true;
			cmbCOM.Location = new System.Drawing.Point(21, 28);
			cmbCOM.Name = "cmbCOM";
			cmbCOM.Size = new System.Drawing.Size(107, 21);
			cmbCOM.TabIndex = 0;
			cmbCOM.Text = "None";
			//
			// cmbFiles
			//
			cmbFiles.FormattingEnabled = true;
			cmbFiles.Location = new System.Drawing.Point(289, 32);
			cmbFiles.Name = "cmbFiles";
			cmbFiles.Size = new System.Drawing.Size(396, 21);
			cmbFiles.TabIndex = 3;
			//
			// btnAdd
			//
			btnAdd.Location = new System.Drawing.Point(210, 32);
			btnAdd.Name = "btnAdd";
			btnAdd.Size = new System.Drawing.Size(57, 22);
			btnAdd.TabIndex = 4;
			btnAdd.Text = "Add";
			btnAdd.UseVisualStyleBackColor = true;
			//
			// OFD1
			//
			OFD1.FileName = "OpenFileDialog1";
			//
			// AxWindowsMediaPlayer1
			//
			AxWindowsMediaPlayer1.Enabled = true;
			AxWindowsMediaPlayer1.Location = new System.Drawing.Point(292, 206);
			AxWindowsMediaPlayer1.Name = "AxWindowsMediaPlayer1";
			AxWindowsMediaPlayer1.OcxState = (System.Windows.Forms.AxHost.State)resources.GetObject("AxWindowsMediaPlayer1.OcxState");
			AxWindowsMediaPlayer1.Size = new System.Drawing.Size(393, 61);
			AxWindowsMediaPlayer1.TabIndex = 5;
			//
			// txtStatus
			//
			txtStatus.Location = new System.Drawing.Point(292, 67);
			txtStatus.Multiline = true;
			txtStatus.Name = "txtStatus";
			txtStatus.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			txtStatus.Size = new System.Drawing.Size(392, 133);
			txtStatus.TabIndex = 6;
			//
			// tmrUART
			//
			tmrUART.Interval = 200;
			//
			// txtREC
			//
			txtREC.Location = new System.Drawing.Point(140, 217);
			txtREC.Name = "txtREC";
			txtREC.Size = new System.Drawing.Size(27, 20);
			txtREC.TabIndex = 5;
			//
			// MenuStrip1
			//
			MenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { FileToolStripMenuItem, TestToolStripMenuItem });
			MenuStrip1.Location = new System.Drawing.Point(0, 0);
			MenuStrip1.Name = "MenuStrip1";
			MenuStrip1.Size = new System.Drawing.Size(704, 24);
			MenuStrip1.TabIndex = 7;
			MenuStrip1.Text = "MenuStrip1";
			//
			// FileToolStripMenuItem
			//
			FileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { OpenPlaylistToolStripMenuItem, SavePlaylistToolStripMenuItem, ExitToolStripMenuItem });
			FileToolStripMenuItem.Name = "FileToolStripMenuItem";
			FileToolStripMenuItem.Size = new System.Drawing.Size(35, 20);
			FileToolStripMenuItem.Text = "File";
			//
			// OpenPlaylistToolStripMenuItem
			//
			OpenPlaylistToolStripMenuItem.Name = "OpenPlaylistToolStripMenuItem";
			OpenPlaylistToolStripMenuItem.Size = new System.Drawing.Size(147, 22);
			OpenPlaylistToolStripMenuItem.Text = "Open Playlist";
			//
			// SavePlaylistToolStripMenuItem
			//
			SavePlaylistToolStripMenuItem.Name = "SavePlaylistToolStripMenuItem";
			SavePlaylistToolStripMenuItem.Size = new System.Drawing.Size(147, 22);
			SavePlaylistToolStripMenuItem.Text = "Save Playlist";
			//
			// ExitToolStripMenuItem
			//
			ExitToolStripMenuItem.Name = "ExitToolStripMenuItem";
			ExitToolStripMenuItem.Size = new System.Drawing.Size(147, 22);
			ExitToolStripMenuItem.Text = "Exit";
			//
			// OpenFileDialog1
			//
			OpenFileDialog1.FileName = "OpenFileDialog1";
			//
			// TestToolStripMenuItem
			//
			TestToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { BoardVersionToolStripMenuItem, MessageCountToolStripMenuItem });
			TestToolStripMenuItem.Name = "TestToolStripMenuItem";
			TestToolStripMenuItem.Size = new System.Drawing.Size(40, 20);
			TestToolStripMenuItem.Text = "Test";
			//
			// BoardVersionToolStripMenuItem
			//
			BoardVersionToolStripMenuItem.Name = "BoardVersionToolStripMenuItem";
			BoardVersionToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
			BoardVersionToolStripMenuItem.Text = "Board Version";
			//
			// MessageCountToolStripMenuItem
			//
			MessageCountToolStripMenuItem.Name = "MessageCountToolStripMenuItem";
			MessageCountToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
			MessageCountToolStripMenuItem.Text = "Message Count";
			//
			// ISD4003
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(704, 326);
			this.Controls.Add(txtREC);
			this.Controls.Add(txtStatus);
			this.Controls.Add(AxWindowsMediaPlayer1);
			this.Controls.Add(btnAdd);
			this.Controls.Add(cmbFiles);
			this.Controls.Add(GroupBox1);
			this.Controls.Add(StatusStrip1);
			this.Controls.Add(MenuStrip1);
			this.MainMenuStrip = MenuStrip1;
			this.Name = "ISD4003";
			this.Text = "ISD4003 Voice Recorder Kit Demo";
			StatusStrip1.ResumeLayout(false);
			StatusStrip1.PerformLayout();
			GroupBox1.ResumeLayout(false);
			GroupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)AxWindowsMediaPlayer1).EndInit();
			MenuStrip1.ResumeLayout(false);
			MenuStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

        /// <summary>
        /// The port name is assigned only in the two COM handlers, each time right after Close.
        /// </summary>
        internal virtual System.IO.Ports.SerialPort SerialPort1 { get; set; }

        internal virtual System.Windows.Forms.StatusStrip StatusStrip1 { get; set; }

        internal virtual System.Windows.Forms.ToolStripStatusLabel ToolStripStatusLabel1 { get; set; }

        internal virtual System.Windows.Forms.ToolStripStatusLabel TSCOM { get; set; }

        internal virtual System.Windows.Forms.GroupBox GroupBox1 { get; set; }

        /// <summary>
        /// Assigning a control through this setter moves both handlers from the old instance to the
        /// new one, so the plain assignment in InitializeComponent is what wires the events.
        /// </summary>
        internal virtual System.Windows.Forms.ComboBox cmbCOM
        {
            get
            {
                return withEventsField_cmbCOM;
            }

            set
            {
                if (withEventsField_cmbCOM != null)
                {
                    withEventsField_cmbCOM.SelectedIndexChanged -= cmbCOM_SelectedIndexChanged;
                    withEventsField_cmbCOM.KeyPress -= cmbCOM_KeyPress;
                }

                withEventsField_cmbCOM = value;
                if (withEventsField_cmbCOM != null)
                {
                    withEventsField_cmbCOM.SelectedIndexChanged += cmbCOM_SelectedIndexChanged;
                    withEventsField_cmbCOM.KeyPress += cmbCOM_KeyPress;
                }
            }
        }

        /// <summary>
        /// The items double as the playlist. In Record their order sets the address shown in the
        /// status text.
        /// </summary>
        internal virtual System.Windows.Forms.ComboBox cmbFiles { get; set; }

        internal virtual System.Windows.Forms.Button btnAdd
        {
            get
            {
                return withEventsField_btnAdd;
            }

            set
            {
                if (withEventsField_btnAdd != null)
                {
                    withEventsField_btnAdd.Click -= btnAdd_Click;
                }

                withEventsField_btnAdd = value;
                if (withEventsField_btnAdd != null)
                {
                    withEventsField_btnAdd.Click += btnAdd_Click;
                }
            }
        }

        internal virtual System.Windows.Forms.OpenFileDialog OFD1 { get; set; }

        internal virtual System.Windows.Forms.Button btnRecord
        {
            get
            {
                return withEventsField_btnRecord;
            }

            set
            {
                if (withEventsField_btnRecord != null)
                {
                    withEventsField_btnRecord.Click -= btnRecord_Click;
                }

                withEventsField_btnRecord = value;
                if (withEventsField_btnRecord != null)
                {
                    withEventsField_btnRecord.Click += btnRecord_Click;
                }
            }
        }

        internal virtual AxWMPLib.AxWindowsMediaPlayer AxWindowsMediaPlayer1 { get; set; }

        internal virtual System.Windows.Forms.TextBox txtStatus { get; set; }

        /// <summary>
        /// Each Tick runs tmrUART_Tick, which the DoEvents wait loops rely on to advance replytimer
        /// and to see replies.
        /// </summary>
        internal virtual System.Windows.Forms.Timer tmrUART
        {
            get
            {
                return withEventsField_tmrUART;
            }

            set
            {
                if (withEventsField_tmrUART != null)
                {
                    withEventsField_tmrUART.Tick -= tmrUART_Tick;
                }

                withEventsField_tmrUART = value;
                if (withEventsField_tmrUART != null)
                {
                    withEventsField_tmrUART.Tick += tmrUART_Tick;
                }
            }
        }
        internal virtual System.Windows.Forms.TextBox txtPlay { get; set; }

        internal virtual System.Windows.Forms.Button btnPlay
        {
            get
            {
                return withEventsField_btnPlay;
            }

            set
            {
                if (withEventsField_btnPlay != null)
                {
                    withEventsField_btnPlay.Click -= btnPlay_Click;
                }

                withEventsField_btnPlay = value;
                if (withEventsField_btnPlay != null)
                {
                    withEventsField_btnPlay.Click += btnPlay_Click;
                }
            }
        }

        internal virtual System.Windows.Forms.Button btnREC
        {
            get
            {
                return withEventsField_btnREC;
            }

            set
            {
                if (withEventsField_btnREC != null)
                {
                    withEventsField_btnREC.Click -= btnREC_Click;
                }

                withEventsField_btnREC = value;
                if (withEventsField_btnREC != null)
                {
                    withEventsField_btnREC.Click += btnREC_Click;
                }
            }
        }

        internal virtual System.Windows.Forms.TextBox txtREC { get; set; }

        internal virtual System.Windows.Forms.MenuStrip MenuStrip1 { get; set; }

        internal virtual System.Windows.Forms.ToolStripMenuItem FileToolStripMenuItem { get; set; }

        internal virtual System.Windows.Forms.ToolStripMenuItem OpenPlaylistToolStripMenuItem
        {
            get
            {
                return withEventsField_OpenPlaylistToolStripMenuItem;
            }

            set
            {
                if (withEventsField_OpenPlaylistToolStripMenuItem != null)
                {
                    withEventsField_OpenPlaylistToolStripMenuItem.Click -= OpenPlaylistToolStripMenuItem_Click;
                }

                withEventsField_OpenPlaylistToolStripMenuItem = value;
                if (withEventsField_OpenPlaylistToolStripMenuItem != null)
                {
                    withEventsField_OpenPlaylistToolStripMenuItem.Click += OpenPlaylistToolStripMenuItem_Click;
                }
            }
        }

        internal virtual System.Windows.Forms.ToolStripMenuItem SavePlaylistToolStripMenuItem
        {
            get
            {
                return withEventsField_SavePlaylistToolStripMenuItem;
            }

            set
            {
                if (withEventsField_SavePlaylistToolStripMenuItem != null)
                {
                    withEventsField_SavePlaylistToolStripMenuItem.Click -= SavePlaylistToolStripMenuItem_Click;
                }

                withEventsField_SavePlaylistToolStripMenuItem = value;
                if (withEventsField_SavePlaylistToolStripMenuItem != null)
                {
                    withEventsField_SavePlaylistToolStripMenuItem.Click += SavePlaylistToolStripMenuItem_Click;
                }
            }
        }

        internal virtual System.Windows.Forms.ToolStripMenuItem ExitToolStripMenuItem
        {
            get
            {
                return withEventsField_ExitToolStripMenuItem;
            }

            set
            {
                if (withEventsField_ExitToolStripMenuItem != null)
                {
                    withEventsField_ExitToolStripMenuItem.Click -= ExitToolStripMenuItem_Click;
                }

                withEventsField_ExitToolStripMenuItem = value;
                if (withEventsField_ExitToolStripMenuItem != null)
                {
                    withEventsField_ExitToolStripMenuItem.Click += ExitToolStripMenuItem_Click;
                }
            }
        }

        internal virtual System.Windows.Forms.SaveFileDialog SaveFileDialog1 { get; set; }

        internal virtual System.Windows.Forms.OpenFileDialog OpenFileDialog1 { get; set; }

        internal virtual System.Windows.Forms.ToolStripMenuItem TestToolStripMenuItem { get; set; }

        internal virtual System.Windows.Forms.ToolStripMenuItem BoardVersionToolStripMenuItem
        {
            get
            {
                return withEventsField_BoardVersionToolStripMenuItem;
            }

            set
            {
                if (withEventsField_BoardVersionToolStripMenuItem != null)
                {
                    withEventsField_BoardVersionToolStripMenuItem.Click -= BoardVersionToolStripMenuItem_Click;
                }

                withEventsField_BoardVersionToolStripMenuItem = value;
                if (withEventsField_BoardVersionToolStripMenuItem != null)
                {
                    withEventsField_BoardVersionToolStripMenuItem.Click += BoardVersionToolStripMenuItem_Click;
                }
            }
        }

        internal virtual System.Windows.Forms.ToolStripMenuItem MessageCountToolStripMenuItem
        {
            get
            {
                return withEventsField_MessageCountToolStripMenuItem;
            }

            set
            {
                if (withEventsField_MessageCountToolStripMenuItem != null)
                {
                    withEventsField_MessageCountToolStripMenuItem.Click -= MessageCountToolStripMenuItem_Click;
                }

                withEventsField_MessageCountToolStripMenuItem = value;
                if (withEventsField_MessageCountToolStripMenuItem != null)
                {
                    withEventsField_MessageCountToolStripMenuItem.Click += MessageCountToolStripMenuItem_Click;
                }
            }
        }

        /// <summary>
        /// Collects status lines during Record and REC. Writing it back to txtStatus replaces any
        /// reply text the timer appended in the meantime.
        /// </summary>
        private string statbuffer;
		/// <summary>
		/// Forms a single-slot send queue together with txbuffer. If a second command is stored
		/// before the next tick, it replaces the first and only the second is sent.
		/// </summary>
		private bool txpending;
		private string txbuffer;
		/// <summary>
		/// Only the timer sets this, when a read contains STX followed by OK. Senders clear it
		/// before they wait.
		/// </summary>
		private bool VRready;

		/// <summary>
		/// Holds the last chunk the timer read. Each read replaces it rather than adding to it.
		/// </summary>
		private string RxStr;
		/// <summary>
		/// Counts timer ticks and is used as a coarse timeout. btnREC_Click and each wait for an OK
		/// reply reset it to zero.
		/// </summary>
		private int replytimer;


		/// <summary>
		/// Fills the list once at load. Ports that appear later are not added, but they can still
		/// be typed and confirmed with Enter.
		/// </summary>
		private void ISD4003_Load(object sender, System.EventArgs e)
		{
			foreach (string s in My.MyProject.Computer.Ports.SerialPortNames)
				cmbCOM.Items.Add(s);

		}

		/// <summary>
		/// Enter lets the user try a port name that is not in the list. Unlike the selection
		/// handler, there is no None check here, so whatever text was typed is tried as the port
		/// name.
		/// </summary>
		private void cmbCOM_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
			{
				TSCOM.Text = cmbCOM.Text;
				// SerialPort does not allow PortName to change while the port is open, so the
				// current port is closed first.
				SerialPort1.Close();
				SerialPort1.PortName = TSCOM.Text;
				try
				{
					SerialPort1.Open();
				}
				catch (Exception ex)
				{
					ProjectData.SetProjectError(ex);
					// With no port open, the timer stops before the box shows, and the status bar
					// shows None again.
					tmrUART.Enabled = false;
					TSCOM.Text = "None";
					Interaction.MsgBox("Your COM port is invalid. Please edit or try another port!", MsgBoxStyle.OkOnly);
					ProjectData.ClearProjectError();
					return;
				}
				// The timer starts only after Open succeeds, so ticks never read from a closed
				// port.
				tmrUART.Enabled = true;
			}
		}

		private void cmbCOM_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			TSCOM.Text = cmbCOM.Text;
			// Record, PLAY and REC check TSCOM for "None" to decide whether a port was chosen.
			// TSCOM is set before Open and back to "None" when Open fails.
			if (TSCOM.Text == "None")
				return;
			SerialPort1.Close();
			SerialPort1.PortName = TSCOM.Text;
			try
			{
				SerialPort1.Open();
			}
			catch (Exception ex)
			{
                ProjectData.SetProjectError(ex);
				tmrUART.Enabled = false;
				TSCOM.Text = "None";
				Interaction.MsgBox("Your COM port is invalid. Please edit or try another port!", MsgBoxStyle.OkOnly);
                ProjectData.ClearProjectError();
				return;
			}
			tmrUART.Enabled = true;
			
	}

		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			// Clearing the name means a cancelled dialog leaves an empty string, and then nothing
			// is added. The same path can be added more than once.
			OFD1.FileName = "";
			OFD1.ShowDialog();
			var str = OFD1.FileName;
			if (str == "")
				return;
			cmbFiles.Items.Add(str);
			cmbFiles.Text = str;
		}

		/// <summary>
		/// Sends X and waits for OK. Then, for each list entry, it queues R, plays the file, and
		/// sends S with a wait for OK. An empty list goes straight to Done! after the X reply.
		/// </summary>
		private void btnRecord_Click(object sender, System.EventArgs e)
		{
			if (TSCOM.Text == "None")
			{
				Interaction.MsgBox("You must first select a COM port!", Constants.vbExclamation);
				return;
			}
			statbuffer = "";
			btnRecord.Enabled = false;
			txbuffer = "\u0002X\u0003";
			txpending = true;
			VRready = false;
			// Waits until the timer has sent the X command and seen an OK reply. If the board
			// never answers, recording ends there and the Record button is enabled again.
			if (!WaitForOK())
			{
				btnRecord.Enabled = true;
				return;
			}
			// The count is read once at the start. The R command carries no address; the address
			// in the status text is just the list index, so three files show addresses 0, 1 and 2.
			for (int i = 1, loopTo = cmbFiles.Items.Count; i <= loopTo; i++)
			{
				//start recording
				txbuffer = "\u0002R\u0003";
				// The timer sends this R on a later tick while the DoEvents loops below are
				// running.
				txpending = true;
				VRready = false;
				cmbFiles.Text = Conversions.ToString(cmbFiles.Items[i - 1]);
				AxWindowsMediaPlayer1.URL = cmbFiles.Text;
				statbuffer = statbuffer + "\r\nRecording: " + cmbFiles.Text + " to address " + (i - 1).ToString();
				txtStatus.Text = statbuffer;
				// Waits while the player loads the URL, so that the playing loop below does not
				// see a not-yet-playing state and exit at once.
				while (AxWindowsMediaPlayer1.playState == WMPLib.WMPPlayState.wmppsTransitioning)
					Application.DoEvents();
				RxStr = "";
				while (AxWindowsMediaPlayer1.playState == WMPLib.WMPPlayState.wmppsPlaying)
				{
					Application.DoEvents();
					// A reply of more than two characters during playback closes the player early,
					// which ends the loop and moves on to S.
					if (RxStr.Length > 2)
						AxWindowsMediaPlayer1.close();
				}
				// Written straight to the port, skipping the txpending queue, so it goes out now
				// rather than on the next tick.
				SerialPort1.Write("\u0002S\u0003");
				VRready = false;
				if (!WaitForOK())
				{
					btnRecord.Enabled = true;
					return;
				}
			}
			statbuffer = statbuffer + "\r\nDone!";
			txtStatus.Text = statbuffer;
			btnRecord.Enabled = true;
			
	}

		private void tmrUART_Tick(object sender, System.EventArgs e)
		{
			string str;
			replytimer += 1;
			// Reads only when more than two bytes are waiting, so a reply of one or two bytes
			// stays in the port until later ticks bring more. replytimer still advances on every
			// tick.
			if (SerialPort1.BytesToRead > 2)
			{
				RxStr = SerialPort1.ReadExisting();
				if (RxStr.Contains("\u0002OK"))
					VRready = true;
				// STX and ETX are shown as dashes; for example, the reply STX OK ETX appears as
				// -OK-.
				str = RxStr.Replace("\u0002", "-");
				str = str.Replace("\u0003", "-");
				str = txtStatus.Text + str;
				txtStatus.Text = str;
			}
			// The send comes after the read, so the reply to this command is picked up on a later
			// tick.
			if (txpending == true)
			{
				txpending = false;
				SerialPort1.Write(txbuffer);
			}
		}

		/// <summary>
		/// Busy-waits on DoEvents until the timer sees an OK reply, for about five seconds (25
		/// ticks) at most. If none comes, the status box says so and false is returned.
		/// </summary>
		private bool WaitForOK()
		{
			replytimer = 0;
			// Because this loop only spins DoEvents, the timer ticks are what advance replytimer
			// and set VRready. The existing 25-tick limit gives about five seconds.
			while (!(VRready == true) && replytimer < 25)
				Application.DoEvents();
			if (VRready == false)
			{
				statbuffer = statbuffer + "\r\nNo answer from the board!";
				txtStatus.Text = statbuffer;
			}
			return VRready;
		}

		/// <summary>
		/// Clears the status box and queues P followed by the txtPlay text, which is not checked.
		/// With the default 1, the frame is STX P1 ETX. The reply appears through the timer.
		/// </summary>
		private void btnPlay_Click(object sender, System.EventArgs e)
		{
			if (TSCOM.Text == "None")
				Interaction.MsgBox("You must first select a COM port!", Constants.vbExclamation);
			else
			{
				txtStatus.Text = "";
				txbuffer = "\u0002P" + txtPlay.Text + "\u0003";
				txpending = true;
			}
		}

		/// <summary>
		/// Sends R with the text from txtREC, then waits about five timer ticks (roughly one second
		/// at 200 ms). Any reply in that time ends the method without playing anything. Only
		/// silence leads on to playback and the stop command.
		/// </summary>
		private void btnREC_Click(object sender, System.EventArgs e)
		{
			if (TSCOM.Text == "None")
				Interaction.MsgBox("You must first select a COM port!", Constants.vbExclamation);
			else
			{
				// With no file chosen, the board is sent nothing.
				if (cmbFiles.Text == "")
					return;
				statbuffer = "";
				// Restarts the tick count for the five-tick reply window below.
				replytimer = 0;
				RxStr = "";
				txbuffer = "\u0002R" + txtREC.Text + "\u0003";
				txpending = true;
				VRready = false;
                while (replytimer < 5)
                {
                    Application.DoEvents();
                    if (RxStr.Length > 0)
                        return;
                }
				// Unlike Record, any reply during playback does not stop the player here; the loop
				// runs until playback leaves the playing state.
				AxWindowsMediaPlayer1.URL = cmbFiles.Text;
				statbuffer = statbuffer + "\r\nRecording: " + cmbFiles.Text + " to address " + txtREC.Text;
				txtStatus.Text = statbuffer;
				while (AxWindowsMediaPlayer1.playState == WMPLib.WMPPlayState.wmppsTransitioning)
					Application.DoEvents();
				while (AxWindowsMediaPlayer1.playState == WMPLib.WMPPlayState.wmppsPlaying)
					Application.DoEvents();
				// As in Record, S is written directly and then WaitForOK waits up to 25 ticks.
				SerialPort1.Write("\u0002S\u0003");
				VRready = false;
				if (!WaitForOK())
					return;
				statbuffer = statbuffer + "\r\nDone!";
				txtStatus.Text = statbuffer;
			}
		}
		private void ExitToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// The port is closed before the application ends.
			SerialPort1.Close();
			ProjectData.EndApp();
		}

		/// <summary>
		/// Writes each list entry as one line and overwrites any existing file. An empty list shows
		/// a message and opens no dialog.
		/// </summary>
		private void SavePlaylistToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			if (cmbFiles.Items.Count == 0)
				Interaction.MsgBox("Nothing is entered.", Constants.vbExclamation);
			else
			{
				SaveFileDialog1.Filter = "Playlist (*.ply)|*.ply";
				SaveFileDialog1.FileName = "";
				SaveFileDialog1.ShowDialog();
				var str = SaveFileDialog1.FileName;
				if (str == "")
					return;
				var sw = My.MyProject.Computer.FileSystem.OpenTextFileWriter(str, false);
				for (int i = 1, loopTo = cmbFiles.Items.Count; i <= loopTo; i++)
					sw.WriteLine(cmbFiles.Items[i - 1]);
				sw.Close();
			}
		}

		/// <summary>
		/// Replaces the whole list with the file's lines in order. Blank lines become empty
		/// entries.
		/// </summary>
		private void OpenPlaylistToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog1.Filter = "Playlist (*.ply)|*.ply";
			OpenFileDialog1.FileName = "";
			OpenFileDialog1.ShowDialog();
			var str = OpenFileDialog1.FileName;
			if (str == "")
				return;
			var sr = My.MyProject.Computer.FileSystem.OpenTextFileReader(str);
			cmbFiles.Items.Clear();
			while (!sr.EndOfStream)
				cmbFiles.Items.Add(sr.ReadLine());
			sr.Close();
		}
		/// <summary>
		/// Queues V. The board's answer is shown by the timer in the cleared status box.
		/// </summary>
		private void BoardVersionToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			txtStatus.Text = "";
			txbuffer = "\u0002V\u0003";
			txpending = true;
		}

		/// <summary>
		/// Queues M. As with V, the timer shows the reply, and the button path does not wait for
		/// OK.
		/// </summary>
		private void MessageCountToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			txtStatus.Text = "";
			txbuffer = "\u0002M\u0003";
			txpending = true;
		}
	}
}
