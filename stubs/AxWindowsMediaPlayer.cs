// Stand-in for Windows Media Player's ActiveX control (AxWMPLib / WMPLib), which needs COM and is
// not on this machine. It plays nothing aloud: setting URL "plays" a WAV file for the length that
// its header gives, and playState reports that as Windows Media Player would. Only what the form
// uses is here.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace WMPLib
{
	public enum WMPPlayState
	{
		wmppsUndefined = 0,
		wmppsStopped = 1,
		wmppsPlaying = 3,
		wmppsTransitioning = 9
	}
}

namespace AxWMPLib
{
	public class AxWindowsMediaPlayer : Control, ISupportInitialize
	{
		private static readonly TimeSpan Transition = TimeSpan.FromMilliseconds(100);
		private readonly Stopwatch clock = new Stopwatch();
		private TimeSpan length;

		public AxHost.State OcxState { get; set; }

		public void BeginInit() { }

		public void EndInit() { }

		/// <summary>Setting it starts playing that file; a file that is not a readable WAV does not play.</summary>
		public string URL
		{
			set
			{
				clock.Reset();
				length = WavLength(value);
				if (length > TimeSpan.Zero)
					clock.Start();
			}
		}

		public WMPLib.WMPPlayState playState
		{
			get
			{
				if (!clock.IsRunning)
					return clock.Elapsed > TimeSpan.Zero ? WMPLib.WMPPlayState.wmppsStopped : WMPLib.WMPPlayState.wmppsUndefined;
				if (clock.Elapsed < Transition)
					return WMPLib.WMPPlayState.wmppsTransitioning;
				if (clock.Elapsed < Transition + length)
					return WMPLib.WMPPlayState.wmppsPlaying;
				return WMPLib.WMPPlayState.wmppsStopped;
			}
		}

		public void close()
		{
			clock.Stop();
		}

		/// <summary>The data chunk's size over the fmt chunk's byte rate; zero when the file is not a readable WAV.</summary>
		private static TimeSpan WavLength(string path)
		{
			try
			{
				using (var r = new BinaryReader(File.OpenRead(path)))
				{
					if (new string(r.ReadChars(4)) != "RIFF")
						return TimeSpan.Zero;
					r.ReadInt32();
					if (new string(r.ReadChars(4)) != "WAVE")
						return TimeSpan.Zero;
					int byteRate = 0;
					while (r.BaseStream.Position + 8 <= r.BaseStream.Length)
					{
						string id = new string(r.ReadChars(4));
						int size = r.ReadInt32();
						long next = r.BaseStream.Position + size + (size & 1);
						if (id == "fmt ")
						{
							r.ReadInt32();
							byteRate = r.ReadInt32();
						}
						else if (id == "data" && byteRate > 0)
							return TimeSpan.FromSeconds((double)size / byteRate);
						r.BaseStream.Position = next;
					}
				}
			}
			catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
			{
			}
			return TimeSpan.Zero;
		}
	}
}
