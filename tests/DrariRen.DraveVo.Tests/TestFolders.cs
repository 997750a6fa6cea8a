using System;
using System.IO;
using DrariRen.DraveVo.MiddleLayer.Common;
using Xunit;

// The code under test keeps its settings and singletons in statics: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DrariRen.DraveVo.Tests
{
    /// <summary>
    /// A fresh absolute folder tree for one test, set as the player's media, temp, config and log
    /// folders; deleted on Dispose.
    /// </summary>
    public class TestFolders : IDisposable
    {
        public readonly string Root;

        public TestFolders()
        {
            Root = Path.Combine(Path.GetTempPath(), "dravevo-tests-" + Guid.NewGuid().ToString("N")) + "/";
            Settings.FileSystem.MediaDirectory = Root + "Media/";
            Settings.FileSystem.TempDirectory = Root + "Temp/";
            Settings.FileSystem.ConfigDirectory = Root + "Config/";
            Settings.FileSystem.LogDirectory = Root + "Logs/";
            foreach (string folder in new[] { "Media", "Media/Font", "Media/Widgets", "Temp", "Config", "Config/Temp", "Logs", "Logs/Impression", "Logs/Connection" })
            {
                Directory.CreateDirectory(Root + folder);
            }
        }

        public string Write(string relativePath, string text)
        {
            string path = Root + relativePath;
            File.WriteAllText(path, text);
            return path;
        }

        public void Dispose()
        {
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
