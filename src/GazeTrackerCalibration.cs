/*
 * Turns raw gaze coordinates into screen points through a per-eye polynomial model, which is
 * fitted from calibration samples, adjusted by gradient steps and stored per user in XML files.
 * Every fit, load and mapping works in centred, screen-normalised units: a pixel p becomes p/width
 * − 0.5 (or p/height − 0.5), so the screen spans −0.5 to 0.5. Each eye keeps a coefficient matrix
 * of nK rows and two columns. nK is 1 for an offset, 3 for a linear model, or 6 for a quadratic in
 * x, y, xy, x² and y². Load, a calibration or a reset fills the matrices that the mapping methods
 * read, and each of them rewrites that eye's file at once.
 */
using MathNet.Numerics.LinearAlgebra.Double;
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Xml;

using log4net;

namespace GazeSpeaker
{
	public static class GazeTrackerCalibration
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Term count of each eye's model; it stays 0 until Load, a calibration or a reset sets it.
		/// </summary>
		private static int nKLeft = 0;
		private static int nKRight = 0;

		/// <summary>
		/// File-name suffixes that keep the two eyes' calibration files apart.
		/// </summary>
		private const string LeftName = "-left-";
		private const string RightName = "-right-";

		/// <summary>
		/// Rows follow the order constant, x, y, xy, x², y²; column 0 produces the X output and
		/// column 1 the Y output.
		/// </summary>
		private static double[,] CalibrationMatrixLeft;
		private static double[,] CalibrationMatrixRight;

		/// <summary>
		/// A file that is missing or fails to parse is replaced by a zero offset, which
		/// ResetLeft/ResetRight also writes to disk. With auto calibration on, smaller models are
		/// widened to six terms without changing the mapping.
		/// </summary>
		public static void Load()
		{
			try
			{
				if (!Load(LeftName, ref CalibrationMatrixLeft, ref nKLeft)) ResetLeft();
				if (!Load(RightName, ref CalibrationMatrixRight, ref nKRight)) ResetRight();

				if (GazeSettings.User.AutoCalibration)
				{
					if (nKLeft < 6) UpgradeNK(ref CalibrationMatrixLeft, ref nKLeft);
					if (nKRight < 6) UpgradeNK(ref CalibrationMatrixRight, ref nKRight);
				}
			}
			catch (Exception ex)
			{
				log.Error("load ()", ex);
			}
		}
		/// <summary>
		/// Returns false when the file is absent, when a coefficient parses as NaN, or when reading
		/// throws; the caller then resets that eye. The nK attribute must come before any Line
		/// element, because it allocates the matrix. Within a Line, the i attribute must precede a
		/// and b, which is the order Save writes. A file without a Scaling attribute holds older
		/// pixel-space coefficients and is converted by CalibrationScaling.
		/// </summary>
		private static bool Load(string extension, ref double[,] calibrationMatrix, ref int nK)
		{
			bool scaling = false;
			XmlTextReader reader = null;

			try
			{
				if (!File.Exists(CalibrationFile(extension))) return false;

				XmlDocument doc = new XmlDocument();
				reader = new XmlTextReader(CalibrationFile(extension));
				reader.XmlResolver = null;
				int i = 0;
				string name = CalibrationFile(extension);
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case XmlNodeType.Element: // The node is an element.
							if (reader.Name == "Calibration")
							{
								while (reader.MoveToNextAttribute())
								{
									if (reader.Name == "nK")
									{
										// The file's nK sets the matrix size; any row not given by
										// a Line element stays zero.
										nK = Utilities.IntParse(reader.Value);
										calibrationMatrix = new double[nK, 2];
									}
									else if (reader.Name == "Scaling") scaling = true;
								}
							}
							else if (reader.Name == "Line")
							{
								while (reader.MoveToNextAttribute())
								{
									switch (reader.Name)
									{
										case "i":
											i = Utilities.IntParse(reader.Value);
											break;
										case "a":
											calibrationMatrix[i, 0] = Utilities.DoubleParse(reader.Value);
											if (double.IsNaN(calibrationMatrix[i, 0]))
											{
												reader.Close();
												return false;
											}
											break;
										case "b":
											calibrationMatrix[i, 1] = Utilities.DoubleParse(reader.Value);
											if (double.IsNaN(calibrationMatrix[i, 1]))
											{
												reader.Close();
												return false;
											}
											break;
									}
								}
							}
							break;
						case XmlNodeType.EndElement: //Display the end of the element.
							if (reader.Name == "Calibration") {};
							break;
					}
				}

				// Only the presence of a Scaling attribute counts, whatever its value.
				if (!scaling) CalibrationScaling(ref calibrationMatrix, ref nK);
			}
			catch (Exception ex)
			{
				log.Error("load (...)", ex);
				return false;
			}
			finally
			{
				if (reader != null) reader.Close();
			}
			return true;
		}
		/// <summary>
		/// Converts a pixel-to-pixel model into the centred, normalised form. It widens the model
		/// to six terms, re-expresses each axis's coefficients for centred input, divides by the
		/// screen size and moves the constant by −0.5 so the output is centred too. Example: an old
		/// 20 px offset on a 1920-wide screen upgrades to [20, 1, 0, …]; D0 = 20 + 960 = 980 and D1
		/// = 1920. Dividing gives 0.5104 and 1, and the shift leaves a constant of about 0.0104,
		/// the same 20 px in the new units.
		/// </summary>
		private static void CalibrationScaling(ref double[,] C, ref int nK)
		{
			try
			{
				int nK0 = nK;
				UpgradeNK(ref C, ref nK);

				double[] Cx = new double[6];
				double[] Cy = new double[6];

				for (int i = 0; i < 6; i++)
				{
					Cx[i] = C[i, 0];
					Cy[i] = C[i, 1];
				}

				double[] Dx = CalibrationScaling(Cx);
				double[] Dy = CalibrationScaling(Cy);

				double A = SystemParameters.PrimaryScreenWidth;
				double B = SystemParameters.PrimaryScreenHeight;
				for (int i = 0; i < 6; i++)
				{
					C[i, 0] = Dx[i] / A;
					C[i, 1] = Dy[i] / B;
				}

				C[0, 0] -= 0.5;
				C[0, 1] -= 0.5;
			}
			catch (Exception ex)
			{
				log.Error("calibration scaling", ex);
			}
		}
		/// <summary>
		/// Substitutes X = A(x − K) and Y = B(y − K), with K = −0.5, into C0 + C1X + C2Y + C3XY +
		/// C4X² + C5Y² and collects terms. The result holds coefficients on centred normalised x
		/// and y that still produce pixels, and D0 gathers every constant part. Returns null if
		/// anything throws.
		/// </summary>
		private static double[] CalibrationScaling(double[] C)
		{
			try
			{
				double[] D = new double[6];
				double A = SystemParameters.PrimaryScreenWidth;
				double B = SystemParameters.PrimaryScreenHeight;
				double K = -0.5;

				D[0] = C[0] - A * K * C[1] - B * K * C[2] + A * B * K * K * C[3] + A * A * K * K * C[4] + B * B * K * K * C[5];
				D[1] = A * C[1] - A * B * K * C[3] - 2 * A * A * K * C[4];
				D[2] = B * C[2] - A * B * K * C[3] - 2 * B * B * K * C[5];
				D[3] = A * B * C[3];
				D[4] = A * A * C[4];
				D[5] = B * B * C[5];

				return D;
			}
			catch (Exception ex)
			{
				log.Error("calibration scaling", ex);
				return null;
			}
		}

		/// <summary>
		/// Example: user id 7 with the left suffix gives DirectoryCalibration followed by
		/// "0007-left-.txt".
		/// </summary>
		private static string CalibrationFile(string extension)
		{
			return Utilities.DirectoryCalibration + GazeSettings.User.Id.ToString("0000") + extension + ".txt";
		}

		/// <summary>
		/// Widens a model to six rows without changing what it maps. A one- or two-row model keeps
		/// only row 0 as the offset and gets identity linear terms: 1 on x for X and 1 on y for Y.
		/// A three-row model keeps its linear rows. Zero rows are added for the quadratic terms,
		/// and any other nK is left as is.
		/// </summary>
		private static void UpgradeNK(ref double[,] calibrationMatrix, ref int nK)
		{
			try
			{
				if (nK == 1 || nK == 2)
				{
					double X = calibrationMatrix[0, 0];
					double Y = calibrationMatrix[0, 1];

					nK = 6;
					calibrationMatrix = new double[nK, 2];

					calibrationMatrix[0, 0] = X;
					calibrationMatrix[1, 0] = 1.0;
					calibrationMatrix[2, 0] = 0.0;
					calibrationMatrix[3, 0] = 0.0;
					calibrationMatrix[4, 0] = 0.0;
					calibrationMatrix[5, 0] = 0.0;

					calibrationMatrix[0, 1] = Y;
					calibrationMatrix[1, 1] = 0.0;
					calibrationMatrix[2, 1] = 1.0;
					calibrationMatrix[3, 1] = 0.0;
					calibrationMatrix[4, 1] = 0.0;
					calibrationMatrix[5, 1] = 0.0;
				}
				else if (nK == 3)
				{
					double X0 = calibrationMatrix[0, 0];
					double X1 = calibrationMatrix[1, 0];
					double X2 = calibrationMatrix[2, 0];

					double Y0 = calibrationMatrix[0, 1];
					double Y1 = calibrationMatrix[1, 1];
					double Y2 = calibrationMatrix[2, 1];

					nK = 6;
					calibrationMatrix = new double[nK, 2];

					calibrationMatrix[0, 0] = X0;
					calibrationMatrix[1, 0] = X1;
					calibrationMatrix[2, 0] = X2;
					calibrationMatrix[3, 0] = 0.0;
					calibrationMatrix[4, 0] = 0.0;
					calibrationMatrix[5, 0] = 0.0;

					calibrationMatrix[0, 1] = Y0;
					calibrationMatrix[1, 1] = Y1;
					calibrationMatrix[2, 1] = Y2;
					calibrationMatrix[3, 1] = 0.0;
					calibrationMatrix[4, 1] = 0.0;
					calibrationMatrix[5, 1] = 0.0;
				}
			}
			catch (Exception ex)
			{
				log.Error("upgade", ex);
			}
		}

		public static void Calibration(double[,] sampleMatrixLeft, double[,] sampleMatrixRight)
		{
			try
			{
				CalibrationLeft(sampleMatrixLeft);
				CalibrationRight(sampleMatrixRight);
			}
			catch (Exception ex)
			{
				log.Error("calibration", ex);
			}
		}
		/// <summary>
		/// Oversampling raises the number of samples needed for each model size; see
		/// CalibrationEngine.
		/// </summary>
		public static void CalibrationLeft(double[,] sampleMatrix, bool oversampling = false)
		{
			try
			{
				CalibrationAndSave(sampleMatrix, out CalibrationMatrixLeft, out nKLeft, oversampling, LeftName);
			}
			catch (Exception ex)
			{
				log.Error("calibration left", ex);
			}
		}
		public static void CalibrationRight(double[,] sampleMatrix, bool oversampling = false)
		{
			try
			{
				CalibrationAndSave(sampleMatrix, out CalibrationMatrixRight, out nKRight, oversampling, RightName);
			}
			catch (Exception ex)
			{
				log.Error("calibration right", ex);
			}
		}
		/// <summary>
		/// The result is saved even when the fit fell back to a zero offset.
		/// </summary>
		private static void CalibrationAndSave(double[,] sampleMatrix, out double[,] calibrationMatrix, out int nK, bool oversampling, string extension)
		{
			CalibrationEngine(sampleMatrix, out calibrationMatrix, out nK, oversampling);
			Save(calibrationMatrix, nK, extension);
		}
		/// <summary>
		/// Least-squares fit over n sample rows. Each row holds the desired output X, Y in columns
		/// 0–1 and the raw gaze input X, Y in columns 2–3, so Length/4 counts the rows of the n×4
		/// array. More samples allow more terms: normally over 8 gives six, over 4 gives three, and
		/// anything else gives one; with oversampling the limits are 12 and 6. Example: 9 samples
		/// give a quadratic fit and 5 give a linear one.
		/// </summary>
		private static void CalibrationEngine(double[,] sampleMatrix, out double[,] calibrationMatrix, out int nK, bool oversampling)
		{
			try
			{
				nK = 0;
				int n = sampleMatrix.Length / 4;
				if (!oversampling)
				{
					if (n > 8) nK = 6;
					else if (n > 4) nK = 3;
					else nK = 1;
				}
				else
				{
					if (n > 12) nK = 6;
					else if (n > 6) nK = 3;
					else nK = 1;
				}

				// Both the feature rows X and the targets J are in centred normalised units,
				// matching CalibratedPoint.
				double[,] J = new double[n, 2];
				double[,] X = new double[n, nK];

				double Cx = SystemParameters.PrimaryScreenWidth;
				double Cy = SystemParameters.PrimaryScreenHeight;
				for (int i = 0; i < n; i++)
				{
					double x = sampleMatrix[i, 2] / Cx - 0.5;
					double y = sampleMatrix[i, 3] / Cy - 0.5;

					X[i, 0] = 1.0;
					if (nK > 1)
					{
						X[i, 1] = x;
						X[i, 2] = y;
					}
					if (nK > 3)
					{
						X[i, 3] = x * y;
						X[i, 4] = x * x;
						X[i, 5] = y * y;
					}

					J[i, 0] = sampleMatrix[i, 0] / Cx - 0.5;
					J[i, 1] = sampleMatrix[i, 1] / Cy - 0.5;
				}

				DenseMatrix Xm = DenseMatrix.OfArray(X);
				DenseMatrix Jm = DenseMatrix.OfArray(J);
				// The normal equations (XᵀX)⁻¹XᵀJ solve both output columns at once.
				MathNet.Numerics.LinearAlgebra.Matrix<double> Cm =
					(Xm.Transpose() * Xm).Inverse() * Xm.Transpose() * Jm;

				// With one term the solve is just a mean, so the offset is recomputed directly
				// from the differences in centred units, as CalibratedPoint applies it.
				if (nK == 1)
				{
					Cm[0, 0] = 0.0;
					Cm[0, 1] = 0.0;

					for (int i = 0; i < n; i++)
					{
						Cm[0, 0] += (sampleMatrix[i, 0] - sampleMatrix[i, 2]) / Cx;
						Cm[0, 1] += (sampleMatrix[i, 1] - sampleMatrix[i, 3]) / Cy;
					}
					Cm[0, 0] /= n;
					Cm[0, 1] /= n;
				}

				// Any NaN coefficient discards the fit in favour of a single zero offset, which
				// IsCalibrated reports as not calibrated.
				bool valid = true;
				calibrationMatrix = new double[nK, 2];

				for (int i = 0; i < nK; i++)
				{
					calibrationMatrix[i, 0] = Cm[i, 0];
					calibrationMatrix[i, 1] = Cm[i, 1];

					if (double.IsNaN(calibrationMatrix[i, 0])) valid = false;
					if (double.IsNaN(calibrationMatrix[i, 1])) valid = false;
				}

				if (!valid)
				{
					nK = 1;
					calibrationMatrix = new double[1, 2];
				}
			}
			catch (Exception ex)
			{
				// A fit that throws also leaves the zero offset.
				log.Error("calibration engine", ex);
				nK = 1;
				calibrationMatrix = new double[1, 2];
			}
		}

		public static void GradientLeft(double[,] sampleMatrix)
		{
			try
			{
				GradientAndSave(sampleMatrix, ref CalibrationMatrixLeft, ref nKLeft, LeftName);
			}
			catch (Exception ex)
			{
				log.Error("gradient left", ex);
			}
		}
		public static void GradientRight(double[,] sampleMatrix)
		{
			try
			{
				GradientAndSave(sampleMatrix, ref CalibrationMatrixRight, ref nKRight, RightName);
			}
			catch (Exception ex)
			{
				log.Error("gradient right", ex);
			}
		}

		/// <summary>
		/// The result is always saved with six rows, so a one- or three-term model is upgraded
		/// first.
		/// </summary>
		private static void GradientAndSave(double[,] sampleMatrix, ref double[,] calibrationMatrix, ref int nK, string extension)
		{
			UpgradeNK(ref calibrationMatrix, ref nK);
			GradientEngine(sampleMatrix, ref calibrationMatrix);
			Save(calibrationMatrix, 6, extension);
		}
		/// <summary>
		/// Applies one gradient-descent step with rate 0.1 to the six-row model. G = (1/n)·Xᵀ(XC −
		/// Y) is the mean-squared-error gradient, up to a factor of 2, over samples laid out as in
		/// CalibrationEngine. The values are copied back into the existing array, so it must
		/// already have six rows.
		/// </summary>
		private static void GradientEngine(double[,] sampleMatrix, ref double[,] calibrationMatrix)
		{
			try
			{
				int n = sampleMatrix.Length / 4;

				DenseMatrix X = new DenseMatrix(n, 6);
				DenseMatrix Y = new DenseMatrix(n, 2);
				DenseMatrix C = DenseMatrix.OfArray(calibrationMatrix);

				double Cx = SystemParameters.PrimaryScreenWidth;
				double Cy = SystemParameters.PrimaryScreenHeight;
				for (int i = 0; i < n; i++)
				{
					double x = sampleMatrix[i, 2] / Cx - 0.5;
					double y = sampleMatrix[i, 3] / Cy - 0.5;

					X[i, 0] = 1.0;
					X[i, 1] = x;
					X[i, 2] = y;
					X[i, 3] = x * y;
					X[i, 4] = x * x;
					X[i, 5] = y * y;

					Y[i, 0] = sampleMatrix[i, 0] / Cx - 0.5;
					Y[i, 1] = sampleMatrix[i, 1] / Cy - 0.5;
				}

				DenseMatrix E = X * C;
				DenseMatrix G = (1.0 / n) * (DenseMatrix)X.Transpose() * (X * C - Y);

				C -= 0.1 * G;

				for (int i = 0; i < 6; i++)
				{
					calibrationMatrix[i, 0] = C[i, 0];
					calibrationMatrix[i, 1] = C[i, 1];
				}
			}
			catch (Exception ex)
			{
				log.Error("gradient engine", ex);
			}
		}

		/// <summary>
		/// Writes Scaling="True" so that Load reads the values back without pixel conversion. In
		/// each Line, the i attribute is written before a and b, the order Load needs. Errors are
		/// only logged, so the file may then differ from the model in memory.
		/// </summary>
		private static void Save(double[,] matrix, int nK, string extension)
		{
			try
			{
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Indent = true;

				using (XmlWriter writer = XmlWriter.Create(CalibrationFile(extension), settings))
				{
					writer.WriteStartDocument();
					writer.WriteComment("File generated by GazeSpeaker");
					writer.WriteStartElement("Calibration");
					writer.WriteAttributeString("nK", nK.ToString());
					writer.WriteAttributeString("Scaling", true.ToString());
					writer.WriteStartElement("Lines");
					for (int i = 0; i < nK; i++)
					{
						writer.WriteStartElement("Line");
						writer.WriteAttributeString("i", i.ToString());
						writer.WriteAttributeString("a", matrix[i, 0].ToString());
						writer.WriteAttributeString("b", matrix[i, 1].ToString());
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
					writer.WriteEndElement();
					writer.WriteEndDocument();
					writer.Close();
				}
			}
			catch (Exception ex)
			{
				log.Error("calibration save", ex);
			}
		}

		/// <summary>
		/// Each eye returns to a single zero offset, which maps points unchanged, and is saved to
		/// disk.
		/// </summary>
		public static void Reset()
		{
			try
			{
				ResetLeft();
				ResetRight();
			}
			catch (Exception ex)
			{
				log.Error("reset", ex);
			}
		}
		private static void ResetLeft()
		{
			try
			{
				nKLeft = 1;
				CalibrationMatrixLeft = new double[1, 2];
				Save(CalibrationMatrixLeft, nKLeft, LeftName);
			}
			catch (Exception ex)
			{
				log.Error("reset left", ex);
			}
		}
		private static void ResetRight()
		{
			try
			{
				nKRight = 1;
				CalibrationMatrixRight = new double[1, 2];
				Save(CalibrationMatrixRight, nKRight, RightName);
			}
			catch (Exception ex)
			{
				log.Error("reset right", ex);
			}
		}

		/// <summary>
		/// True only when both eyes hold a model that IsCalibrated(matrix, nK) accepts.
		/// </summary>
		public static bool IsCalibrated()
		{
			try
			{
				return IsCalibrated(CalibrationMatrixLeft, nKLeft) && IsCalibrated(CalibrationMatrixRight, nKRight);
			}
			catch (Exception ex)
			{
				log.Error("is calibrated", ex);
				return false;
			}
		}
		/// <summary>
		/// A single-term model with both offsets exactly zero, as left by Reset or a failed fit,
		/// counts as uncalibrated, and so does nK 0. A model with more terms counts as calibrated
		/// whatever its values.
		/// </summary>
		private static bool IsCalibrated(double[,] CalibrationMatrix, int nK)
		{
			try
			{
				if (nK < 1) return false;
				if (nK == 1)
				{
					if (CalibrationMatrix[0, 0] == 0.0 &&
						CalibrationMatrix[0, 1] == 0.0) return false;
				}
				return true;
			}
			catch (Exception ex)
			{
				log.Error("is calibrated", ex);
				return false;
			}
		}

		public static Point2D CalibratedLeft(Point2D M)
		{
			return CalibratedLeft(M.X, M.Y);
		}
		public static Point2D CalibratedLeft(double x, double y)
		{
			return CalibratedPoint(x, y, CalibrationMatrixLeft, nKLeft);
		}
		public static Point2D CalibratedRight(Point2D M)
		{
			return CalibratedRight(M.X, M.Y);
		}
		public static Point2D CalibratedRight(double x, double y)
		{
			return CalibratedPoint(x, y, CalibrationMatrixRight, nKRight);
		}

		/// <summary>
		/// Normalises the point, evaluates the model chosen by nK, then maps the result back to
		/// pixels. Example on a 1920-wide screen with an X offset of 0.0104: x = 960 becomes 0, R.X
		/// = 0.0104, and (0.0104 + 0.5)·1920 ≈ 980. A NaN result returns (0, 0).
		/// </summary>
		private static Point2D CalibratedPoint(double x, double y, double[,] CalibrationMatrix, int nK)
		{
			Point2D R = new Point2D();
			try
			{
				double Cx = SystemParameters.PrimaryScreenWidth;
				double Cy = SystemParameters.PrimaryScreenHeight;

				x = x / Cx - 0.5;
				y = y / Cy - 0.5;

				if (nK == 1)
				{
					R.X = CalibrationMatrix[0, 0] + x;
					R.Y = CalibrationMatrix[0, 1] + y;
				}
				else if (nK == 3)
				{
					R.X = CalibrationMatrix[0, 0] + CalibrationMatrix[1, 0] * x + CalibrationMatrix[2, 0] * y;
					R.Y = CalibrationMatrix[0, 1] + CalibrationMatrix[1, 1] * x + CalibrationMatrix[2, 1] * y;

				}
				else if (nK == 6)
				{
					R.X = CalibrationMatrix[0, 0]
						+ CalibrationMatrix[1, 0] * x
						+ CalibrationMatrix[2, 0] * y
						+ CalibrationMatrix[3, 0] * x * y
						+ CalibrationMatrix[4, 0] * x * x
						+ CalibrationMatrix[5, 0] * y * y;
					R.Y = CalibrationMatrix[0, 1]
						+ CalibrationMatrix[1, 1] * x
						+ CalibrationMatrix[2, 1] * y
						+ CalibrationMatrix[3, 1] * x * y
						+ CalibrationMatrix[4, 1] * x * x
						+ CalibrationMatrix[5, 1] * y * y;
				}

				if (double.IsNaN(R.X) || double.IsNaN(R.Y)) return new Point2D(0.0, 0.0);

				R.X = (R.X + 0.5) * Cx;
				R.Y = (R.Y + 0.5) * Cy;

				return R;
			}
			catch (Exception ex)
			{
				log.Error("calibrated point", ex);
				R.X = x;
				R.Y = y;
				return R;
			}
		}
	}
}
