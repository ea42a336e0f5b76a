/*
 * Imports a site from a semicolon-separated text file. ReadFileAsync checks the path and runs
 * ReadFile inside LongRunningTask.Run. ReadFile reads a three-character version header, then turns
 * each following line into a StoredCamera or a recorder NonCameraDevice. The header version is
 * stored in ExportFileVersion before any device line is parsed, because CreateCameraFromLine reads
 * that property to choose between the four-field and six-field camera layouts. A malformed header,
 * line, address, port or serial number ends the import with ImportSiteException. A successful read
 * yields a SiteInfo named after the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Core.Threading;
using CameraCompanion.Cameras;
using CameraCompanion.Devices;
using CameraCompanion.NonCameraDevices;
using CameraCompanion.Sites.Export;
using CameraCompanion.Sites.InternetSites.Models;

namespace CameraCompanion.Sites.Import.Private
{
    internal class SiteFileReader : ISiteFileReader
    {
        /// <summary>
        /// Camera serial numbers, recorder serial numbers and a version 2.0 camera's linked serial
        /// number must all be exactly this many characters long.
        /// </summary>
        private const int SerialNumberLength = 12;
        private const char Separator = ';';
        private const char PortSeparator = ':';
        /// <summary>
        /// Removed case-insensitively from the start of an address before the address is split at
        /// the port separator.
        /// </summary>
        private const string AddressPrefix = "http://";

        private readonly ITextReaderService textReaderService;
        /// <summary>
        /// Supplies the newest file version this reader accepts; a file whose header version is
        /// higher is not parsed.
        /// </summary>
        private readonly IAccsFileVersion accsFileVersion;


        public SiteFileReader(
            ITextReaderService textReaderService,
            IAccsFileVersion accsFileVersion)
        {
            Parameter.RequiresNotNull(textReaderService, nameof(textReaderService));
            this.textReaderService = textReaderService;
            this.accsFileVersion = accsFileVersion;
        }

        /// <summary>
        /// Set from the header during ReadFile and read by CreateCameraFromLine, so it holds the
        /// version of the file most recently read. It is left unchanged when the header version is
        /// too new.
        /// </summary>
        public Version ExportFileVersion { get; set; }

        public Task<SiteInfo> ReadFileAsync(string path)
        {
            Parameter.RequiresNotNullOrWhiteSpace(path, nameof(path));

            // Only the path check runs on the caller's thread; the file itself is read inside
            // LongRunningTask.Run.
            return LongRunningTask.Run(() => ReadFile(path));
        }

        private SiteInfo ReadFile(string path)
        {
            IList<StoredCamera> cameras = new List<StoredCamera>();
            IList<NonCameraDevice> recorders = new List<NonCameraDevice>();
            Version version;

            try
            {
                // The reader is disposed when the block exits, including when a line fails to
                // parse and ImportSiteException is thrown.
                using (TextReader reader = textReaderService.GetTextReader(path))
                {
                    string firstLine = reader.ReadLine();
                    // The header must be exactly three characters, such as "2.0". An empty file
                    // gives null here, and it is rejected along with a blank first line or a
                    // longer header like "10.0".
                    if (string.IsNullOrEmpty(firstLine) || firstLine.Length != 3)
                    {
                        Log.Error($"Unable to read file {path}");
                        throw new ImportSiteException();
                    }

                    Log.Info($"Reading file {path}, {firstLine}");

                    if (!Version.TryParse(firstLine, out version))
                    {
                        Log.Error($"Unable to read file version from {firstLine}");
                        throw new ImportSiteException();
                    }

                    // A file newer than accsFileVersion allows is logged and yields an empty site
                    // called "no name" with the file's version, instead of an exception.
                    if (version > accsFileVersion.Value)
                    {
                        Log.Error($"File version is out of range: {version}");
                        return new SiteInfo("no name", version, new List<StoredCamera>(), new List<NonCameraDevice>());
                    }

                    // This must be set before the loop, because CreateCameraFromLine checks it to
                    // pick the camera field layout.
                    ExportFileVersion = version;

                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        Log.Info($"Reading line: {line}");

                        // Version 1.0 lines carry no prefix, so every line is parsed as a camera.
                        // Later versions route each line by its camera or recorder prefix.
                        if (version.Equals(new Version(1, 0)))
                        {
                            cameras.Add(CreateCameraFromLine(line));
                        }
                        else if (line.StartsWith(ExportSiteFileConstants.CameraLineFirstPart))
                        {
                            cameras.Add(CreateCameraFromLine(line));
                        }
                        else if (line.StartsWith(ExportSiteFileConstants.RecorderLineFirstPart))
                        {
                            recorders.Add(CreateRecorderFromLine(line));
                        }
                        else
                        {
                            // A line with neither prefix aborts the whole import rather than being
                            // skipped.
                            Log.Error("A device line in " + path + " did not start with " + ExportSiteFileConstants.CameraLineFirstPart + " or " + ExportSiteFileConstants.RecorderLineFirstPart);
                            throw new ImportSiteException();
                        }
                    }
                }
            }
            catch (IOException e)
            {
                // I/O failures while opening or reading the file are logged and rethrown as
                // ImportSiteException, wrapping the original exception.
                Log.Error($"Unable to read file, {e.Message}");
                throw new ImportSiteException(e);
            }
            catch (ArgumentException e)
            {
                // An ArgumentException raised during the read is also wrapped in
                // ImportSiteException.
                Log.Error($"Unable to read file version , {e.Message}");
                throw new ImportSiteException(e);
            }

            // The site name is the file name without directory or extension, so "Shop.txt" gives
            // "Shop".
            return new SiteInfo(Path.GetFileNameWithoutExtension(path), version, cameras, recorders);
        }

        private StoredCamera CreateCameraFromLine(string line)
        {
            // Version 2.0 lines are prefix;address;index;serial;name;linkedSerial. Other versions
            // are address;index;serial;name, which is why every index below shifts by one with
            // version2.
            string[] devices = line.Split(Separator);
            bool version2 = ExportFileVersion == new Version(2, 0);
            // The line is accepted only when the field count matches the version and no field is
            // empty or whitespace. That means four fields without version 2.0, or six with it. A
            // five-field line, for example, is rejected under either version.
            if ((devices.Length != 4 || version2)
                   && (devices.Length != 6 || !version2)
                   || devices.Any(string.IsNullOrWhiteSpace))
            {
                Log.Warn($"Invalid line in import file with version {ExportFileVersion}: {line}");
                throw new ImportSiteException();
            }

            string address = devices[version2 ? 1 : 0];
            string videoSourceIndexText = devices[version2 ? 2 : 1];
            string serialNumber = devices[version2 ? 3 : 2];
            string name = devices[version2 ? 4 : 3];
            string rvpSerialNumber = null;
            if (version2)
            {
                rvpSerialNumber = devices[5];
            }

            if (address.StartsWith(AddressPrefix, StringComparison.OrdinalIgnoreCase))
            {
                address = address.Substring(AddressPrefix.Length);
            }

            // Exactly one colon is allowed, so "host:8080" gives "host" and "8080". An address
            // with no port, or with further colons, is rejected.
            string[] addressAndPort = address.Split(PortSeparator);
            if (addressAndPort.Count() != 2 || addressAndPort.Any(string.IsNullOrWhiteSpace))
            {
                Log.Warn($"Could not parse address:port {addressAndPort}");
                throw new ImportSiteException();
            }

            string ip = addressAndPort[0];
            string httpPortString = addressAndPort[1];

            // The port inside the address is the HTTP port. The separate column holds the video
            // source index (what the export writes there).
            uint parsedHttpPort;
            // Negative, non-numeric or out-of-range port text fails uint parsing and aborts the
            // import.
            if (!uint.TryParse(httpPortString, out parsedHttpPort))
            {
                Log.Warn($"Could not parse '{httpPortString}' to int");
                throw new ImportSiteException();
            }

            uint parsedVideoSourceIndex;
            // The video source index must also parse as an unsigned number, such as "1".
            if (!uint.TryParse(videoSourceIndexText, out parsedVideoSourceIndex))
            {
                Log.Warn($"Could not parse '{videoSourceIndexText}' to uint");
                throw new ImportSiteException();
            }

            // Length is the only check on the serial number; its characters are not validated.
            if (serialNumber.Length != SerialNumberLength)
            {
                Log.Warn($"Serial number has wrong length, {serialNumber}");
                throw new ImportSiteException();
            }

            List<CameraLink> links = new List<CameraLink>();
            if (version2)
            {
                // The NoRvpLinkForCamera marker in the last field means the camera has no link.
                // Any other value must be a full-length serial number, and it becomes a single
                // RecordedVideoProvider link.
                bool linkHasRVP = rvpSerialNumber != ExportSiteFileConstants.NoRvpLinkForCamera;
                if (linkHasRVP && rvpSerialNumber.Length != SerialNumberLength)
                {
                    Log.Warn($"RVP serial number has wrong length, {rvpSerialNumber}");
                    throw new ImportSiteException();
                }

                if (linkHasRVP)
                {
                    links.Add(new CameraLink(rvpSerialNumber, "RecordedVideoProvider", string.Empty));
                }
            }

            // Each imported camera gets a fresh CameraId and starts with HTTPS not configured. Its
            // links list is empty unless a version 2.0 line named a linked serial.
            return new StoredCamera(
                CameraId.NewId(),
                name,
                ip,
                parsedHttpPort,
                HttpsConfiguration.NotConfigured,
                serialNumber,
                parsedVideoSourceIndex,
                links);
        }

        /// <summary>
        /// A recorder line has 4 fields: prefix, address:port, serial number and name. Its product
        /// type is always PritaRo and HTTPS is not configured.
        /// </summary>
        private static NonCameraDevice CreateRecorderFromLine(string line)
        {
            string[] devices = line.Split(Separator);
            // Recorder lines are only reached for files other than version 1.0, and they use this
            // single layout for all of those versions.
            if (devices.Length != 4
                   || devices.Any(string.IsNullOrWhiteSpace))
            {
                Log.Warn($"Invalid line in import file: {line}");
                throw new ImportSiteException();
            }

            string address = devices[1];
            string serialNumber = devices[2];
            string name = devices[3];


            if (address.StartsWith(AddressPrefix, StringComparison.OrdinalIgnoreCase))
            {
                address = address.Substring(AddressPrefix.Length);
            }

            string[] addressAndPort = address.Split(PortSeparator);
            if (addressAndPort.Count() != 2 || addressAndPort.Any(string.IsNullOrWhiteSpace))
            {
                Log.Warn($"Could not parse address:port {addressAndPort}");
                throw new ImportSiteException();
            }

            string ip = addressAndPort[0];
            string httpPortString = addressAndPort[1];

            uint parsedHttpPort;
            if (!uint.TryParse(httpPortString, out parsedHttpPort))
            {
                Log.Warn($"Could not parse '{httpPortString}' to int");
                throw new ImportSiteException();
            }

            if (serialNumber.Length != SerialNumberLength)
            {
                Log.Warn($"Serial number has wrong length, {serialNumber}");
                throw new ImportSiteException();
            }

            // Unlike cameras, no new id is created; the serial number is passed as the first
            // argument.
            return new NonCameraDevice(serialNumber, name, ip, parsedHttpPort, Devices.ProductInfo.ProductType.PritaRo, HttpsConfiguration.NotConfigured);
        }
    }
}
