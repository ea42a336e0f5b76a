/*
 * Declares writing export devices as a site file into a target stream.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.Export.Private {
    internal interface ISiteFileWriter {
        Task WriteFileAsync(IEnumerable<ExportDevice> devices, Stream targetStream);

    }
}
