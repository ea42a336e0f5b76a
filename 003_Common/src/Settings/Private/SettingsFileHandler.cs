namespace Common.Settings.Private
{
    using System;
    using System.IO;
    using System.Text;

    using Axis.Core.Logging;

    /// <summary>
    /// Provides file operations on setting files.
    /// </summary>
    internal class SettingsFileHandler : ISettingsFileHandler
    {
        public SettingsFileHandler(IProductSetting<string> directoryPath, IProductSetting<string> fileName)
        {
            // Path.Combine returns just the file name when it is rooted, and throws when either
            // value is null.
            this.FilePath = Path.Combine(directoryPath.Value, fileName.Value);
        }

        /// <summary>
        /// Gets the full path of the settings file.
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// Create the text writer ready to write.
        /// </summary>
        /// <returns>
        /// Text writer ready to write to the settings file.
        /// </returns>
        public TextWriter CreateTextWriter()
        {
            // The file is overwritten (append is false). A failure part-way through leaves a
            // truncated file, which Load later treats as corrupt and resets.
            return new StreamWriter(this.FilePath, false, Encoding.UTF8);
        }

        /// <summary>
        /// Create the text reader ready to read.
        /// </summary>
        /// <returns>
        /// Text reader ready to read from the settings file.
        /// </returns>
        public TextReader CreateTextReader()
        {
            // StreamReader detects a byte-order mark, so a UTF-16 file with a BOM is still read
            // correctly.
            return new StreamReader(this.FilePath, Encoding.UTF8);
        }

        /// <summary>
        /// Check the existence of the settings file.
        /// </summary>
        /// <returns>
        /// Indicate if the file exists or not.
        /// </returns>
        public bool SettingsFileExists()
        {
            return File.Exists(this.FilePath);
        }

        /// <summary>
        /// Creates the directory of the settings file if it does not exist.
        /// </summary>
        /// <returns>
        /// True if operation was successful; else false.
        /// </returns>
        public bool CreateSettingsPathIfNotExists()
        {
            // GetDirectoryName returns an empty string for a bare file name, which makes
            // CreateDirectory throw ArgumentException. That exception is not caught here.
            var directoryPath = Path.GetDirectoryName(this.FilePath);
            if (!Directory.Exists(directoryPath))
            {
                try
                {
                    Log.Info("Creating path: {0}", directoryPath);
                    Directory.CreateDirectory(directoryPath);
                    return true;
                }
                catch (IOException ce)
                {
                    Log.Warn("Unable to create path {0}. Exception {1}.", directoryPath, ce);
                    return false;
                }
                catch (UnauthorizedAccessException ce)
                {
                    Log.Warn("No authority to create path {0}. Exception {1}.", directoryPath, ce);
                    return false;
                }
            }

            // The directory already exists, so a true result says nothing about write access to
            // the file itself.
            return true;
        }
    }
}
