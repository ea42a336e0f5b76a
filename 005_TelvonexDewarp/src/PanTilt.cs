namespace Telvonex.Dewarp
{
    /// <summary>
    /// A viewing direction: pan and tilt in degrees.
    /// </summary>
    public struct PanTilt
    {
        public PanTilt(double pan, double tilt)
        {
            Pan = pan;
            Tilt = tilt;
        }

        public double Pan { get; }

        public double Tilt { get; }

        public override string ToString() => $"Pan {Pan}, Tilt {Tilt}";
    }
}
