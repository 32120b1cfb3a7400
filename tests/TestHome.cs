using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace GazeSpeaker.Tests
{
    internal static class TestHome
    {
        /// <summary>
        /// Runs before any test: the program's data folders (SpecialFolder.Personal, which is
        /// $HOME/Documents on .NET 10 and cached by GazeConfig) go to a temporary folder.
        /// </summary>
        [ModuleInitializer]
        internal static void Init()
        {
            string home = Directory.CreateTempSubdirectory("gazespeaker-home").FullName;
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);
            Environment.SetEnvironmentVariable("USERPROFILE", home);
        }
    }
}
