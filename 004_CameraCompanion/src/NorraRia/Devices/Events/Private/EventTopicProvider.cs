/*
 * Supplies the event topic lists for VMD and door stations, keeping both base lists static and
 * read-only in a single instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Axis.Core.DependencyInjection;
using CameraCompanion.Metadata;

namespace CameraCompanion.NorraRia.Devices.Events.Private
{
	[SingleInstance]
	internal class EventTopicProvider : IEventTopicProvider
	{
		private static readonly IReadOnlyList<string> Vmd =
			new List<string>
			{
				MetadataEventTopicsForConnect.VmdTopic,
				MetadataEventTopicsForConnect.Vmd2Topic,
				MetadataEventTopicsForConnect.PirTopic,
			};

		private static readonly IReadOnlyList<string> DoorStation =
			new List<string>
			{
				MetadataEventTopicsForConnect.CallStateEventTopic,
				MetadataEventTopicsForConnect.CallStateChangeEventTopic,
			};

		public IReadOnlyList<string> VmdTopics(int nbrOfVideoSources)
		{
			// Start index in vmd3 is 1 and not 0
			var topics = Vmd.ToList();
			// Example: two video sources give the three fixed topics plus VMD3 topics for sources
			// 1 and 2, five in all; zero or a negative count gives only the fixed three.
			for (int i = 1; i <= nbrOfVideoSources; i++)
			{
				var topic = MetadataEventTopicsForConnect.Vmd3TopicFormat.FormatInvariant(i);
				topics.Add(topic);
			}

			return topics.AsReadOnly();
		}

		public IReadOnlyList<string> DoorStationTopics()
		{
			return DoorStation;
		}
	}
}
