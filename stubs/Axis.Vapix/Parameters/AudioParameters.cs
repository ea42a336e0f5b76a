// Stand-in for the maker's Axis.Vapix device API: names of the audio parameters (param.cgi), as the
// program's requests spell them.
namespace Axis.Vapix.Parameters
{
    public static class Audio
    {
        public const string DuplexMode = "Audio.DuplexMode";

        public static AudioChannelGroup A(int index) => new AudioChannelGroup("Audio.A" + index);
    }

    public class AudioChannelGroup
    {
        private readonly string name;

        public AudioChannelGroup(string name)
        {
            this.name = name;
        }

        public string Enabled => name + ".Enabled";
    }

    public static class AudioSource
    {
        public const string NbrOfSources = "AudioSource.NbrOfSources";

        public static AudioSourceGroup A(int index) => new AudioSourceGroup("AudioSource.A" + index);
    }

    public class AudioSourceGroup
    {
        private readonly string name;

        public AudioSourceGroup(string name)
        {
            this.name = name;
        }

        public string AudioEncoding => name + ".AudioEncoding";

        public string AudioSupport => name + ".AudioSupport";
    }
}

namespace Axis.Vapix.Parameters.Properties
{
    public static class Audio
    {
        public const string Format = "Properties.Audio.Format";
        public const string DuplexMode = "Properties.Audio.DuplexMode";
    }
}
