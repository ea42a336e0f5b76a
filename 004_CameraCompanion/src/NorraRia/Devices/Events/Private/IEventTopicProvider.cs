/*
 * Supplies event topic lists for VMD, sized by source count, and for door stations.
 */
using System.Collections.Generic;

namespace CameraCompanion.NorraRia.Devices.Events.Private
{
	internal interface IEventTopicProvider
	{
		IReadOnlyList<string> VmdTopics(int nbrOfSources);

		IReadOnlyList<string> DoorStationTopics();
	}
}
