/*
 * Declares parsing raw record bytes into an SRV record.
 */
using System.Collections.Generic;

namespace CameraCompanion.Sites.InternetSites.Private.Srv.Private { 
    internal interface IRecordDataReader { 
        SrvRecord ParseData(IEnumerable<byte> recordData);
    }
}
