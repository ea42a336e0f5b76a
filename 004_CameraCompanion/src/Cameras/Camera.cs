using System;
using System.Net;
using Axis.Core.Contracts;
using CameraCompanion.Devices;

namespace CameraCompanion.Cameras
{
    /// <summary>
    /// One camera of the site: a video source of a device, with the name the user gave it. Two
    /// cameras are the same when their ids are.
    /// </summary>
    public class Camera : IEquatable<Camera>
    {
        public Camera(CameraId id, string name, string serialNumber, NetworkCredential credentials, uint videoSourceIndex)
        {
            Parameter.RequiresNotNull(serialNumber, nameof(serialNumber));
            Id = id;
            Name = name;
            SerialNumber = serialNumber;
            Credentials = credentials;
            VideoSourceIndex = videoSourceIndex;
            // The "no camera" of a full-screen cell (EmptyCamera) has no serial number and no device.
            Device = serialNumber.Length == 0 ? null : new Device(serialNumber, credentials);
        }

        public CameraId Id { get; }

        public string Name { get; }

        public string SerialNumber { get; }

        public NetworkCredential Credentials { get; }

        public uint VideoSourceIndex { get; }

        public Device Device { get; }

        public bool Equals(Camera other) => other is not null && Id == other.Id;

        public override bool Equals(object obj) => Equals(obj as Camera);

        public override int GetHashCode() => Id.GetHashCode();

        public override string ToString() => $"{Name} ({SerialNumber}:{VideoSourceIndex}, id={Id})";
    }
}
