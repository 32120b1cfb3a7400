/*
 * Builds the WPF elements that make up an on-screen cell. Each factory method creates one control,
 * sizes it to a ScreenArea, styles it from the shared Theme and GazeSettings.Global, and returns
 * it. Building runs inside try/catch: a failure is logged through the class logger, and the partly
 * built element is still returned, so callers always get a control back. Images come from three
 * places: pack resources under Graphics/, Utilities.DirectoryFrames, or a plain file path that is
 * checked with File.Exists first. Rounded shapes come from VisualBrush, which turns the Theme.Clip
 * visual into an opacity mask.
 */
namespace GazeSpeaker
{
	using System;
	using System.Windows.Controls;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;

	using static GazeSpeaker.GazeThemes;

	public static class CellDisplayParts
	{
		/// <summary>
		/// One logger, named after the declaring type, is shared by every factory method.
		/// </summary>
		static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		public enum TextPositionning
		{
			Top,
			Centered,
			Bottom
		};

		/// <summary>
		/// Builds centered, wrapping cell text. The width is fixed to the area, and the height is
		/// left automatic so the block grows with the number of wrapped lines.
		/// </summary>
		public static TextBlock Text(ScreenArea area, string text, double K = 1.0)
		{
			TextBlock FrameText = new TextBlock();
			try
			{
				FrameText.Text = text;
				FrameText.Width = area.W;
				// NaN is the WPF value for auto size, so the height follows the wrapped text
				// instead of clipping it to area.H.
				FrameText.Height = double.NaN;
				FrameText.TextWrapping = System.Windows.TextWrapping.Wrap;
				FrameText.TextAlignment = System.Windows.TextAlignment.Center;
				FrameText.VerticalAlignment = Theme.CellVerticalAlignment;
			FrameText.Foreground = Theme.CellForeground;
			FrameText.FontWeight = Theme.CellFontWeight;
			FrameText.FontFamily = Theme.FontFamily;
			FrameText.Background = Brushes.Transparent;
			// Font size is 15% of the area height, scaled by K and the global TextRatio; with
			// H=200, K=1 and TextRatio=1 the size is 30.
			FrameText.FontSize = area.H * 0.15 * K * GazeSettings.Global.TextRatio;
			}
			catch (Exception exception)
			{
				log.Error("Text", exception);
			}
			return FrameText;
		}

		/// <summary>
		/// Positions itself through a top-left margin at area.X, area.Y, so it only lands in the
		/// right place inside a parent that lays out children from the top-left corner.
		/// </summary>
		public static Label Label(ScreenArea area, string text, double K = 1.0)
		{
			Label desc = new Label();
			try
			{
				desc.Content = text;
				desc.Width = area.W;
				desc.Height = area.H;
				desc.Foreground = Theme.CellForeground;
				desc.FontFamily = Theme.FontFamily;
				desc.Background = Brushes.Transparent;
				// Unlike Text, there is no 0.15 factor: the font size is the whole area height
				// times K and TextRatio, so H=40 with K=0.5 and TextRatio=1 gives 20.
				desc.FontSize = area.H * K * GazeSettings.Global.TextRatio;
				desc.Margin = new System.Windows.Thickness(area.X, area.Y, 0, 0);
				desc.VerticalAlignment = System.Windows.VerticalAlignment.Top;
				desc.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
			}
			catch (Exception exception)
			{
				log.Error("Label", exception);
			}
			return desc;
		}

		/// <summary>
		/// Builds a left-aligned, wrapping text box of fixed area size with a font at 10% of the
		/// area height.
		/// </summary>
		public static TextBox TextBox(ScreenArea area, string text, double K = 1.0)
		{
			TextBox FrameText = new TextBox();
			try
			{
				FrameText.Text = text;
				FrameText.Width = area.W;
				FrameText.Height = area.H;
				FrameText.TextWrapping = System.Windows.TextWrapping.Wrap;
				FrameText.TextAlignment = System.Windows.TextAlignment.Left;
                FrameText.VerticalAlignment = Theme.CellVerticalAlignment;
                FrameText.Foreground = Theme.CellForeground;
				FrameText.FontWeight = Theme.CellFontWeight;
				FrameText.FontFamily = Theme.FontFamily;
				FrameText.Background = Brushes.Transparent;
				// With a transparent border and background, only the text shows over the cell.
				FrameText.BorderBrush = Brushes.Transparent;
				FrameText.FontSize = area.H * 0.1 * K * GazeSettings.Global.TextRatio;
			}
			catch (Exception exception)
			{
				log.Error("TextBox", exception);
			}
			return FrameText;
		}

		/// <summary>
		/// Loads an image from the Graphics folder of the application resources through a pack URI.
		/// </summary>
		public static Image Frame(ScreenArea area, string source)
		{
			Image FrameImage = new Image();
			try
			{
				FrameImage.Height = area.H;
				FrameImage.Width = area.W;
				FrameImage.Stretch = Stretch.Fill;
				FrameImage.Source = new BitmapImage(new Uri("pack://application:,,,/Graphics/" + source));
			}
			catch (Exception exception)
			{
				log.Error("Frame: " + source, exception);
				// If building the bitmap throws, the image is hidden rather than left as an empty
				// box.
				FrameImage.Visibility = System.Windows.Visibility.Hidden;
			}
			return FrameImage;
		}

		/// <summary>
		/// DirectoryFrames and source are joined with no separator added between them.
		/// </summary>
		public static Image SpecificFrame(ScreenArea area, string source)
		{
			Image FrameImage = new Image();
			try
			{
				FrameImage.Height = area.H;
				FrameImage.Width = area.W;
				FrameImage.Stretch = Stretch.Fill;
				string fullPath = Utilities.DirectoryFrames + source;

				// A missing file is only logged. The image stays visible with no source, because
				// only an exception hides it.
				if (System.IO.File.Exists(fullPath))
					FrameImage.Source = new BitmapImage(new Uri(fullPath));
				else
					log.Error("specific frame, file doesn't exist:" + source);
			}
			catch (Exception error)
			{
				log.Error("Specific Frame: " + source, error);
				FrameImage.Visibility = System.Windows.Visibility.Hidden;
			}
			return FrameImage;
		}

		/// <summary>
		/// Takes a bitmap that is already loaded and clips it to the theme shape. On an exception
		/// it logs but does not hide the image.
		/// </summary>
		public static Image Frame(ScreenArea area, BitmapImage image)
		{
			Image FrameImage = new Image();
			try
			{
				FrameImage.Height = area.H;
				FrameImage.Width = area.W;
				FrameImage.Stretch = Stretch.Fill;
				FrameImage.Source = image;
				FrameImage.OpacityMask = VisualBrush(area);
			}
			catch (Exception exception)
			{
				log.Error("Frame with bitmap", exception);
			}
			return FrameImage;
		}

		/// <summary>
		/// Here source is a full file path, not a resource name.
		/// </summary>
		public static Image Icon(ScreenArea area, string source)
		{
			Image IconImage = new Image();
			try
			{
				IconImage.Height = area.H;
				IconImage.Width = area.W;
				IconImage.Stretch = Stretch.Fill;
				// The mask is set before loading, so the icon gets the theme shape even when no
				// source is loaded.
				IconImage.OpacityMask = VisualBrush(area);

				if (System.IO.File.Exists(source))
					IconImage.Source = new BitmapImage(new Uri(source));
				else
					log.Error("icon, file doesn't exist:" + source);  
			}
			catch (Exception error)
			{
				log.Error("Icon: " + source, error);
				IconImage.Visibility = System.Windows.Visibility.Hidden;
			}
			return IconImage;
		}

		/// <summary>
		/// Sets no size, so with Stretch.Fill the image takes whatever size its parent layout gives
		/// it.
		/// </summary>
		public static Image Image(string source, bool pack=true)
		{
			Image SettingsImage = new Image();
			try
			{
				SettingsImage.VerticalAlignment = System.Windows.VerticalAlignment.Top;
				SettingsImage.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
				SettingsImage.Stretch = Stretch.Fill;

				// When pack is true, source names a Graphics resource; otherwise it is a file path
				// that is checked first.
				if (pack)
					SettingsImage.Source = new BitmapImage(new Uri("pack://application:,,,/Graphics/" + source));
				else
				{
					if (System.IO.File.Exists(source))
						SettingsImage.Source = new BitmapImage(new Uri(source));
					else
						log.Error("specific frame, file doesn't exist:" + source);
				}
			}
			catch (Exception error)
			{
				log.Error("Image " + source, error);
				SettingsImage.Visibility = System.Windows.Visibility.Hidden;
			}
			return SettingsImage;
		}

		/// <summary>
		/// The visual from Theme.Clip, sized to the area, becomes the brush. Used as an
		/// OpacityMask, it lets the element show only where that visual is opaque.
		/// </summary>
		public static VisualBrush VisualBrush(ScreenArea area)
		{
			VisualBrush vb = new VisualBrush();
			vb.Visual = Theme.Clip(area.W, area.H);					
			return vb;
		}

		/// <summary>
		/// Copies the text and layout properties of t so the overlay lines up exactly over the
		/// original. Only the colours and opacity change, to the theme mask values.
		/// </summary>
		public static TextBlock TextMask(ScreenArea area, TextBlock t)
		{
			TextBlock FrameText = new TextBlock();
			try
			{
				FrameText.Text = t.Text;
				FrameText.Width = t.Width;
				FrameText.Height = t.Height;
				FrameText.TextWrapping = t.TextWrapping;
				FrameText.TextAlignment = t.TextAlignment;
				FrameText.FontWeight = t.FontWeight;
				FrameText.FontFamily = t.FontFamily;
				FrameText.FontSize = t.FontSize;
				FrameText.VerticalAlignment = t.VerticalAlignment;
				FrameText.HorizontalAlignment = t.HorizontalAlignment;
				FrameText.Foreground = Theme.CellTypeTextMask;
				FrameText.Background = Theme.CellMask;
				FrameText.Opacity = Theme.CellMaskOpacity;
			}
			catch (Exception exception)
			{
				log.Error("TextBlock", exception);
			}
			return FrameText;
		}

		/// <summary>
		/// Builds a filled rectangle sized to the area. Its corner radius is Theme.Corner percent
		/// of the shorter side.
		/// </summary>
		public static Border Border(ScreenArea area, Brush color)
		{
			Border borderContainer = new Border();
			try
			{
				borderContainer.Background = color;
				borderContainer.Width = area.W;
				borderContainer.Height = area.H;
				int Min = (int)Math.Min(borderContainer.Width, borderContainer.Height);
				// With W=300, H=200 and Corner=10, Min is 200 and the radius is 20. Both steps
				// cast to int, so fractions are dropped.
				borderContainer.CornerRadius = new System.Windows.CornerRadius((int)(Min * Theme.Corner / 100));
			}
			catch (Exception exception)
			{
				log.Error("Border", exception);
			}
			return borderContainer;
		}

		public static StackPanel Panel(ScreenArea area)
		{
			StackPanel panelList = new StackPanel();
			try
			{
				// Top-left alignment keeps the panel from stretching to fill its parent.
				panelList.VerticalAlignment = System.Windows.VerticalAlignment.Top;
				panelList.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
			}
			catch (Exception exception)
			{
				log.Error("Panel", exception);
			}
			return panelList;
		}

		public static ScrollViewer ScrollViewer(ScreenArea area)
		{
			ScrollViewer scrollViewer = new ScrollViewer();
			try
			{
				// Content scrolls horizontally only. ClipToBounds stops anything outside area.W by
				// area.H from being drawn.
				scrollViewer.ClipToBounds = true;
				scrollViewer.VerticalAlignment = System.Windows.VerticalAlignment.Top;
				scrollViewer.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
				scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
				scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
				scrollViewer.Height = area.H;
				scrollViewer.Width = area.W;
			}
			catch (Exception exception)
			{
				log.Error("Scrollviewer", exception);
			}
			return scrollViewer;
		}

		public static System.Windows.Forms.Integration.WindowsFormsHost Host()
		{
			return new System.Windows.Forms.Integration.WindowsFormsHost();
		}
		/// <summary>
		/// Attaches a WinForms WebBrowser as the child of the given host, so the host is what sits
		/// in the WPF tree. Unlike the other builders, this method has no try/catch.
		/// </summary>
		public static System.Windows.Forms.WebBrowser Browser(ScreenArea area, System.Windows.Forms.Integration.WindowsFormsHost host)
		{
			System.Windows.Forms.WebBrowser wb = new System.Windows.Forms.WebBrowser();			
			host.Child = wb;
			
			return wb;
		}

		/// <summary>
		/// Builds a media element of area size, centered in its parent.
		/// </summary>
		public static System.Windows.Controls.MediaElement Media(ScreenArea area)
		{
			System.Windows.Controls.MediaElement media = new System.Windows.Controls.MediaElement();
			try
			{
				media.Width = area.W;
				media.Height = area.H;
				media.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
				media.VerticalAlignment = System.Windows.VerticalAlignment.Center;
			}
			catch (Exception exception)
			{
				log.Error("Media Element", exception);
			}
			return media;
		}

		/// <summary>
		/// Uses the theme text colours the other way round, TextBackground as foreground and
		/// TextForeground as background, at half opacity.
		/// </summary>
		public static Label EmptyBox(ScreenArea area, string text)
		{
			Label Box = new Label();
			try
			{
				Box.Content = text;
				Box.Width = area.W;
				Box.Height = area.H;
                Box.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
                Box.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                Box.Foreground = Theme.TextBackground;
				Box.FontWeight = Theme.CellFontWeight;
				Box.FontFamily = Theme.FontFamily;
				Box.Background = Theme.TextForeground;
				Box.Opacity = 0.5;
				// The font is 10% of the area height with no TextRatio scaling, so H=100 gives 10
				// whatever the global setting.
				Box.FontSize = area.H * 0.1;
			}
			catch (Exception exception)
			{
				log.Error("EmptyBox", exception);
			}
			return Box;
		}
	}
}
