using System;
using System.IO;
using System.Linq;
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

        /// <summary>True while this process holds the file open (open files are listed in /proc/self/fd).</summary>
        internal static bool IsOpen(string path)
        {
            return Directory.GetFiles("/proc/self/fd").Any(f => new FileInfo(f).LinkTarget is string t && t.EndsWith(Path.GetFileName(path)));
        }
    }
}
