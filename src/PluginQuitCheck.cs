/*
 * Manages an empty marker file in a given directory, where only the file's existence carries
 * meaning. Callers create, delete or probe it by directory path.
 */
using System;

namespace QuataVik
{
    public class PluginQuitCheck
    {
        public PluginQuitCheck()
        {
        }

        public void SetupFile(string filePath)
        {
            _filePath = filePath;
            // CreateDirectory does nothing if the directory exists. File.Create truncates any
            // existing marker to empty, and the stream is closed at once so no handle stays open.
            System.IO.Directory.CreateDirectory(_filePath);
            string file = String.Format("{0}\\{1}", _filePath, _fileName);
            System.IO.File.Create(file).Close();
        }

        public void UninstallFile()
        {
            // Uses the directory remembered by SetupFile, so SetupFile must run first on this
            // instance. File.Delete does not throw when the file is already gone.
            string file = String.Format("{0}\\{1}", _filePath, _fileName);
            System.IO.File.Delete(file);
        }

        public static bool CheckTheFile(string filePath)
        {
            string file = String.Format("{0}\\{1}", filePath, _fileName);
            return System.IO.File.Exists(file);
        }

        private string _filePath;
        private static string _fileName = "zero.checkFile";
    }
}
