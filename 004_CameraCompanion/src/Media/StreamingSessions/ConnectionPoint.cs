using System;
using Axis.Core.Contracts;
using CameraCompanion.Media.Streaming;

namespace CameraCompanion.Media.StreamingSessions
{
    /// <summary>
    /// A stream that a local client may ask for by its identifier once it is registered with the
    /// streaming session service.
    /// </summary>
    public abstract class ConnectionPoint
    {
        protected ConnectionPoint(MediaServerInformation mediaServerInformation, Guid identifier)
        {
            Parameter.RequiresNotNull(mediaServerInformation);

            MediaServerInformation = mediaServerInformation;
            Identifier = identifier;
        }

        public Guid Identifier { get; }

        public MediaServerInformation MediaServerInformation { get; }

        public override string ToString() => $"{GetType().Name} {Identifier} ({MediaServerInformation.SerialNumber}:{MediaServerInformation.VideoSourceIndex})";
    }
}
