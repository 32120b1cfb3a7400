/*
 * Receives gaze data pushed by the TET client library and forwards each usable sample, after
 * smoothing, to GazeTracker.SetGazePoint. The constructor activates GazeManager in push mode and
 * registers this object as a listener, and Close deactivates it.
 */
using System;
using System.Reflection;

using TETCSharpClient;
using TETCSharpClient.Data;
using static GazeSpeaker.Localization;
using log4net;


namespace GazeSpeaker
{
	public class GazeTrackerTET : IGazeListener
	{
		private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public GazeTrackerTET()
		{
			try
			{
				GazeManager.Instance.Activate(GazeManager.ApiVersion.VERSION_1_0, GazeManager.ClientMode.Push);
				GazeManager.Instance.AddGazeListener(this);
			}
			catch (Exception ex)
			{
				// A failed start is both shown to the user and logged.
				ErrorMessages.Error(Strings.ErrorTrackerInit, "");
				log.Error("init", ex);
			}
		}

		public void Close()
		{
			try
			{
				GazeManager.Instance.Deactivate();
			}
			catch (Exception ex)
			{
				log.Error("close", ex);
			}
		}

		public void OnGazeUpdate(GazeData gazeData)
		{
			try
			{
				GazeMeasure m = new GazeMeasure();

				m.Gaze.Right.X = gazeData.RightEye.RawCoordinates.X;
				m.Gaze.Right.Y = gazeData.RightEye.RawCoordinates.Y;
				m.Gaze.Left.X = gazeData.LeftEye.RawCoordinates.X;
				m.Gaze.Left.Y = gazeData.LeftEye.RawCoordinates.Y;

				m.Eye.Left.X = gazeData.LeftEye.PupilCenterCoordinates.X;
				m.Eye.Left.Y = gazeData.LeftEye.PupilCenterCoordinates.Y;
				m.Eye.Right.X = gazeData.RightEye.PupilCenterCoordinates.X;
				m.Eye.Right.Y = gazeData.RightEye.PupilCenterCoordinates.Y;

				// A sample is dropped before smoothing when neither eye's gaze point is valid.
				if (!m.Gaze.Left.IsValid() && !m.Gaze.Right.IsValid()) return;

				Smoothing.MeasureSmoothing(ref m);

				GazeTracker.SetGazePoint(m);
			}
			catch (Exception ex)
			{
				log.Error("on gaze update", ex);
			}
		}
		/// <summary>
		/// Required by IGazeListener; these events are ignored.
		/// </summary>
		public void OnCalibrationStateChanged(bool val) { }

		public void OnScreenIndexChanged(int number) {}
	};
}
