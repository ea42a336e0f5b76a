using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Telvonex.Localization.Components.Translation;

namespace Telvonex.Localization.Components.AssemblyLinker
{
    /// <summary>
    /// Writes satellite assemblies by means of the assembly linker
    /// </summary>
    public class SatelliteAssemblyWriter : ISatelliteAssemblyWriter
    {
        /// <summary>
        /// The path to the Al.exe
        /// This can either be a relative (if added to env variable) or absolute path.
        /// This path depends on the machine running this build step.
        /// </summary>
        private const string AssemblyLinkerPath = "al.exe";

        /// <summary>
        /// The default suffix used when making satellite assemblies.
        /// </summary>
        private const string DefaultSatelliteAssemblySuffix = ".resources.dll";

        /// <summary>
        /// Prefix for telling the assembly linker to use the given file as the template.
        /// Option: /template
        /// </summary>
        private const string TemplatePrefix = "/template:";

        /// <summary>
        /// Prefix for telling the assembly linker to embed the given resource.
        /// Option: /embed:filename
        /// </summary>
        private const string EmbedPrefix = "/embed:";

        /// <summary>
        /// Prefix telling the assembly linker which culture to use.
        /// Option: /culture:text
        /// </summary>
        private const string CulturePrefix = "/culture:";

        /// <summary>
        /// Prefix telling the assembly linker to the given file path.
        /// Option: /out:filepath
        /// </summary>
        private const string OutPrefix = "/out:";

        /// <summary>
        /// The backing directory helper instance to use.
        /// </summary>
        private readonly IDirectoryHelper _directoryHelper;

        /// <summary>
        /// Initializes a new instance of the <see cref="SatelliteAssemblyWriter"/> class.
        /// </summary>
        /// <param name="directoryHelper">The directory helper to use.</param>
        public SatelliteAssemblyWriter(IDirectoryHelper directoryHelper)
        {
            // No null check here, so a missing helper surfaces only when RunAssemblyLinker checks
            // the output file.
            _directoryHelper = directoryHelper;
        }

        /// <summary>
        /// Embeds the temp resources into a satellite assembly for the given language.
        ///
        /// This operation is performed by calling the <see cref="AssemblyLinkerPath"/> to output the file.
        /// https://msdn.microsoft.com/en-us/library/1ak76cw2(v=vs.110).aspx
        /// </summary>
        /// <param name="sourceFile">The location of the source assembly.</param>
        /// <param name="tempResourceFilePaths">The list of temp files to embed.</param>
        /// <param name="language">The language to write the satellite assembly.</param>
        /// <param name="destination">The directory to write the satellite assembly to.</param>
        public void WriteSatelliteAssemblyWithLinker(
            string sourceFile,
            IEnumerable<string> tempResourceFilePaths,
            string language,
            string destination)
        {
            Parameter.RequiresNotNullOrWhiteSpace(sourceFile, nameof(sourceFile));
            Parameter.RequiresNotNull(tempResourceFilePaths, nameof(tempResourceFilePaths));
            Parameter.RequiresNotNullOrWhiteSpace(language, nameof(language));
            Parameter.RequiresNotNullOrWhiteSpace(destination, nameof(destination));

            // Count() enumerates the paths once here, and the loop below enumerates them again.
            Log.Info("Start writing {0} satellite assemblies to: {1}", tempResourceFilePaths.Count(), destination);

            // Every path is quoted so that spaces inside it are not taken as argument separators.
            var builder = new StringBuilder($"{TemplatePrefix}\"{sourceFile}\" ");

            // Embed all the satellite assemblies with the right filename format.
            foreach (var tempFile in tempResourceFilePaths)
            {
                // Double quotes are allowed as it helps the path parser know when whitespace
                // belongs to the path and when it does not.
                builder.Append($"{EmbedPrefix}\"{tempFile}\" ");
            }

            // "App.dll" becomes "App.resources.dll", the name the runtime expects for a satellite
            // assembly.
            var satelliteAssemblyName = Path.GetFileNameWithoutExtension(sourceFile) + DefaultSatelliteAssemblySuffix;
            var finalPath = Path.Combine(destination, satelliteAssemblyName);

            // The language string goes unquoted into /culture, so it must contain no spaces.
            builder.Append($"{CulturePrefix}{language} {OutPrefix}\"{finalPath }\"");

            RunAssemblyLinker(builder.ToString(), finalPath);
            Log.Info("Finished writing satellite assemblies");
        }

        /// <summary>
        /// Runs the assembly linker with the given arguments.
        /// </summary>
        /// <param name="arguments">The arguments to use when running the assembly linker.</param>
        /// <param name="outputPath">The path the output file should end up at.</param>
        private void RunAssemblyLinker(string arguments, string outputPath)
        {
            var proccess = new System.Diagnostics.Process
            {
                StartInfo =
                {
                    FileName = AssemblyLinkerPath,
                    Arguments = arguments,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                }
            };

            proccess.Start();
            // Stdout is drained before WaitForExit; waiting first could block once the output pipe
            // buffer fills.
            var stdo = proccess.StandardOutput.ReadToEnd();

            proccess.WaitForExit();
            // A nonzero exit code or a missing output file is logged and reported to the caller
            // as an exception.
            if (proccess.ExitCode != 0 || !_directoryHelper.FileExists(outputPath))
            {
                Log.Error(
                    "Al.exe exit code = {0}\noutput file {1}\nArguments: {2}\nOutput: {3}", 
                    proccess.ExitCode, 
                    File.Exists(outputPath) ? "exist" : "does not exist",
                    arguments,
                    stdo);
                throw new InvalidOperationException(
                    $"Al.exe failed to write the satellite assembly '{outputPath}' (exit code {proccess.ExitCode}).");
            }
        }
    }
}
