/*
 * Declares filling certificate caches from a set of stored cameras.
 */
using CameraCompanion.Cameras;
using System.Collections.Generic;

namespace CameraCompanion.Sites.LogIn.Private { 
    internal interface ICertificateCachesInitializer { 
        void Initialize(IEnumerable<StoredCamera> cameras);
    }
}
