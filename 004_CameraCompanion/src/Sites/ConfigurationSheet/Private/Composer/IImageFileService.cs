/*
 * Declares saving images asynchronously, which yields a list of strings, and removing a temporary
 * folder.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;

namespace CameraCompanion.Sites.ConfigurationSheet.Private.Composer {
    internal interface IImageFileService {
        Task<IList<string>> SaveImagesAsync(IList<Image> images);
        void RemoveTempFolder();
    }
}
