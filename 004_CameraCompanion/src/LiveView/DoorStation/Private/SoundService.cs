/*
 * Plays a looping incoming-call sound loaded from an application resource and keeps it playing
 * while any requester still wants it. Callers register as requesters when they start the sound and
 * remove themselves when they stop it. Playback stops only once the set of requesters is empty.
 */
using Axis.Core;
using Axis.Core.Contracts;
using Axis.Core.DependencyInjection;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Media;
using System.Windows;

namespace CameraCompanion.LiveView.DoorStation.Private
{
	[SingleInstance]
	internal class SoundService : ISoundService, IDisposable
	{
		private const string IncomingCallSoundPath = "/ObbeVia;Component/Resources/call.wav";

		private readonly SoundPlayer player;
		private readonly ISet<object> soundRequesters = new HashSet<object>();

		public SoundService()
		{
			var resourceStream = Application.GetResourceStream(new Uri(IncomingCallSoundPath, UriKind.Relative));
			Asserter.Requires(resourceStream != null);
			player = new SoundPlayer(resourceStream.Stream);
		}

		public void PlayIncomingCallSound(object soundRequester)
		{
			// Rewinds the shared stream so each start plays from the beginning.
			player.Stream.Position = 0;
			player.PlayLooping();
			// Adding the same requester twice still counts once, because the requesters are kept
			// in a set.
			soundRequesters.Add(soundRequester);
		}

		public void StopCallSound(object soundRequester)
		{
			soundRequesters.Remove(soundRequester);
			if (!soundRequesters.Any())
			{
				player.Stop();
			}
		}

		public void Dispose()
		{
			player.Dispose();
		}
	}
}
