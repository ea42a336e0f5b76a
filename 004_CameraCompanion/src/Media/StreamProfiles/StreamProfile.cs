/*
 * Immutable description of a camera stream profile, covering name, id, description, frame rate,
 * resolution, encoding, zip stream settings, an optional GOP length and extra parameters. Changes
 * go through With, which builds a new instance.
 */
using System;
using System.Collections.Specialized;
using Axis.Core;
using Axis.Core.Contracts;
using CameraCompanion.Media.StreamProfiles.Resolutions;

namespace CameraCompanion.Media.StreamProfiles
{
	public class StreamProfile
	{
		public const int MaxFrameRate = 0;

		/// <summary>
		/// Name, description and resolution must not be null, while id, encoding and zip settings
		/// may be. A null additionalParameters becomes an empty collection, so AdditionalParameters
		/// is never null.
		/// </summary>
		public StreamProfile(string name, string id, string description, int frameRate, Resolution videoResolution, string videoEncoding, ZipStreamSettings zipStreamSettings, int? gopLength = null, NameValueCollection additionalParameters = null)
		{
			Parameter.RequiresNotNull(name);
			Parameter.RequiresNotNull(description);
			Parameter.RequiresNotNull(videoResolution);

			Name = name;
			Id = id;
			Description = description;
			FrameRate = frameRate;
			VideoResolution = videoResolution;
			VideoEncoding = videoEncoding;
			ZipStreamSettings = zipStreamSettings;
			GopLength = gopLength;

			AdditionalParameters = additionalParameters ?? new NameValueCollection();
		}

		public string Name { get; }
		public string Id { get; }
		public string Description { get; }
		public int FrameRate { get; }
		public Resolution VideoResolution { get; }
		public string VideoEncoding { get; }
		public ZipStreamSettings ZipStreamSettings { get; }
		public int? GopLength { get; }
		public NameValueCollection AdditionalParameters { get; }

		public override string ToString() => FormattableString.Invariant($"{Name}, {Description}");

		/// <summary>
		/// Each argument resolves through Or against the current value, and Id cannot be changed.
		/// The copy shares this instance's AdditionalParameters collection, so editing it through
		/// one profile affects both.
		/// </summary>
		public StreamProfile With(With<string> name = default, With<string> description = default, With<int> frameRate = default, With<Resolution> videoResolution = default, With<string> videoEncoding = default, With<ZipStreamSettings> zipStreamSettings = default, With<int?> gopLength = default)
		 => new(name.Or(Name), Id, description.Or(Description), frameRate.Or(FrameRate), videoResolution.Or(VideoResolution), videoEncoding.Or(VideoEncoding), zipStreamSettings.Or(ZipStreamSettings), gopLength.Or(GopLength), AdditionalParameters);
	}
}
