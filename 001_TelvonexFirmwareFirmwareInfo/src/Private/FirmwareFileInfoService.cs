/*
 * Locates firmware identity by scanning the raw file when no readable header is available.
 * Hardware ids come from an 8-byte field that starts 24 bytes before the end of the stream. The
 * version comes from reading the whole stream in 1 MB chunks and looking for JFFSID="...". Both
 * operations run on the thread pool via Task.Run and reposition the stream, so the caller's stream
 * position is not kept.
 */
using System.Text.RegularExpressions;
using Axis.Core;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using System.IO;

namespace Telvonex.Firmware.FirmwareInfo.Private
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;

    /// <summary>
    /// Service providing basic firmware info operations
    /// </summary>
    internal class FirmwareFileInfoService : IFirmwareFileInfoService
    {
        /// <summary>
        /// Captures everything after the second dash-delimited segment. For example,
        /// "id-ABC-1.2.3-45" yields version "1.2.3-45".
        /// </summary>
        private static readonly Regex PartNumberAndVersionRegExp = new Regex("id-[^\"-]*-(?<version>[^\"]*)", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant);
        private static readonly Regex JffsidRegExp = new Regex("JFFSID=\"(?<value>[^\"]+)\"", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant);
        /// <summary>
        /// Requires at least one dot plus a trailing "-digits" build number, so "1.2.3-45" matches
        /// but "5-12" and "1.2.3" do not.
        /// </summary>
        private static readonly Regex OfficialVersionWithBuildNumberRegExp = new Regex("(?<version>^[0-9]+([.][0-9]+)+)[-][0-9]+$", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        private const RegexOptions JffsidRegexOptions =
            RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant;

        private const int FirmwareChecksumLength = 16;
        private const int HardwareIdLength = 8;
        private const int FirmwareTailLength = 24;

        /// <inheritdoc />
        public Task<IList<HardwareId>> ExtractHardwareIdsAsync(Stream sourceStream)
        {
            return Task.Run(() => ExractHardwareIdInternal(sourceStream));
        }

        /// <inheritdoc />
        public Task<string> ExtractVersionAsync(Stream sourceStream)
        {
            return Task.Run(() => ExtractVersionInternal(sourceStream));
        }

        private static IList<HardwareId> ExractHardwareIdInternal(Stream sourceStream)
        {
            Parameter.Requires(sourceStream.CanSeek);

            // A stream shorter than the 24-byte tail cannot hold the identifier field.
            if (sourceStream.Length < FirmwareTailLength)
            {
                throw new UnrecognizedFormatException("Not enough content to locate identifier.");
            }

            // Only the first 8 bytes of the 24-byte tail are read as the id field.
            sourceStream.Position = sourceStream.Length - FirmwareTailLength;
            byte[] bytes = new byte[HardwareIdLength];
            sourceStream.Read(bytes, 0, HardwareIdLength);

            // NUL padding and whitespace are trimmed, the text is split on ':', empty pieces are
            // dropped, and each id is upper-cased by HardwareId.
            List<HardwareId> ids = Encoding.ASCII.GetString(bytes).Trim('\0').Trim().Split(':').Where(id => !string.IsNullOrEmpty(id)).Select(id => new HardwareId(id.Trim())).ToList();
            if (ids.Count == 0)
            {
                throw new UnrecognizedFormatException("No hardware identifier found in file.");
            }

            return ids;
        }

        private const int DataCheckSize = DataSize.Megabyte;

        private static string ExtractVersionInternal(Stream sourceStream)
        {
            Parameter.Requires(sourceStream.CanSeek);

            byte[] buffer = new byte[DataCheckSize];
            string previous = string.Empty;
            sourceStream.Position = 0;
            IList<string> allFoundVersions = new List<string>();
            // Each chunk is matched together with the previous chunk, so a JFFSID entry that
            // straddles a 1 MB boundary is still found.
            while (sourceStream.Read(buffer, 0, buffer.Length) != 0)
            {
                string current = Encoding.ASCII.GetString(buffer);
                // Only the first match in the combined window is taken. Because the previous chunk
                // is rescanned, the same value can be seen twice, which is why Contains is checked
                // below.
                Match match = JffsidRegExp.Match(previous + current);
                if (match.Success)
                {
                    string value = match.Groups["value"].Value;
                    var partAndVersionMatch = PartNumberAndVersionRegExp.Match(value);
                    if (partAndVersionMatch.Success)
                    {
                        value = RemoveBuildNumberIfOfficialVersion(partAndVersionMatch.Groups["version"].Value);
                    }
                    Version version;
                    // A value that parses as System.Version, such as "1.2.3" from
                    // "id-ABC-1.2.3-45", ends the scan at once.
                    if (Version.TryParse(value, out version))
                    {
                        return value;
                    }
                    if (!allFoundVersions.Contains(value))
                    {
                        // Values from the id pattern go to the front, and the latest such value
                        // goes first, so they win over raw JFFSID values when the first entry is
                        // returned below.
                        if (partAndVersionMatch.Success)
                        {
                            allFoundVersions.Insert(0, value);
                        }
                        else
                        {
                            allFoundVersions.Add(value);
                        }
                    }
                }
                previous = current;
            }

            // With no parseable version, the first kept candidate is returned; a warning lists all
            // candidates when they differ.
            if (allFoundVersions.Any())
            {
                if (allFoundVersions.Count > 1)
                {
                    Log.Warn("Firmware file has multiple different versions numbers: {0}", string.Join(", ", allFoundVersions));
                }
                return allFoundVersions.First();
            }

            throw new UnrecognizedFormatException("End of file without finding version identifier.");
        }

        /// <summary>
        /// Strips the build number only from an all-numeric dotted version: "1.2.3-45" gives
        /// "1.2.3", while "1.2-beta" is returned unchanged.
        /// </summary>
        private static string RemoveBuildNumberIfOfficialVersion(string versionText)
        {
            Match match = OfficialVersionWithBuildNumberRegExp.Match(versionText);
            if (!match.Success)
            {
                return versionText;
            }

            return match.Groups["version"].Value;
        }
    }
}
