/*
 * Declares the WPF application class; its constructor adds no setup.
 */
using System.Windows;


namespace GazeSpeaker
{
	public partial class App : Application
	{
		public App()
		{
		}
	}
}
