/*
 * Receives gaze samples as ASCII text over UDP on a background thread and passes each one to
 * GazeTracker.SetGazePoint. The constructor starts the thread, and Close only sets a flag that the
 * loop reads between datagrams.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;

using log4net;

namespace GazeSpeaker
{
	internal class GazeTrackerITU
	{
		private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private static int listenPort = 6666;

		/// <summary>
		/// Static, so shared by every instance; constructing a new instance clears it and replaces
		/// GazeThread.
		/// </summary>
		private static bool StopThread;

		private static Thread GazeThread;

		public GazeTrackerITU()
		{
			try
			{
				StopThread = false;
				GazeThread = new Thread(GazeThreadLoop);
				GazeThread.Start();
			}
			catch (Exception ex)
			{
				log.Error("ITU", ex);
			}
		}

		public void Close()
		{
			StopThread = true;
		}

		private void GazeThreadLoop()
		{
			try
			{
				UdpClient listener = new UdpClient(listenPort);
				IPEndPoint groupEP = new IPEndPoint(IPAddress.Any, listenPort);

				// Receive blocks, so after Close the loop exits only once the next datagram
				// arrives.
				while (!StopThread)
				{
					byte[] bytes = listener.Receive(ref groupEP);
					string p = Encoding.ASCII.GetString(bytes, 0, bytes.Length);
					string[] s = p.Split(' ');
					GazeMeasure m = new GazeMeasure();

					// Fields are split on single spaces. With at least four fields, fields 2–3
					// give one gaze point for both eyes. At least eight give right (4–5) and left
					// (6–7) gaze separately, and at least twelve add right and left eye positions
					// from fields 8–11.
					if (s.Length > 3)
					{

						m.Gaze.Left.X = Utilities.IntParse(s[2]);
						m.Gaze.Right.X = m.Gaze.Left.X;
						m.Gaze.Left.Y = Utilities.IntParse(s[3]);
						m.Gaze.Right.Y = m.Gaze.Left.Y;
						if (s.Length > 7)
						{
							m.Gaze.Right.X = Utilities.IntParse(s[4]);
							m.Gaze.Right.Y = Utilities.IntParse(s[5]);
							m.Gaze.Left.X = Utilities.IntParse(s[6]);
							m.Gaze.Left.Y = Utilities.IntParse(s[7]);
						}
						if (s.Length > 11)
						{
							m.Eye.Right.X = Utilities.IntParse(s[8]);
							m.Eye.Right.Y = Utilities.IntParse(s[9]);
							m.Eye.Left.X = Utilities.IntParse(s[10]);
							m.Eye.Left.Y = Utilities.IntParse(s[11]);
						}

						GazeTracker.SetGazePoint(m);
					}
				}
				listener.Close();
			}
			catch (Exception ex)
			{
				log.Error("thread loop", ex);
			}
		}
	}
}
