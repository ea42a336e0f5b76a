/*
 * Collaborator states. Unknown comes first, so it is the default value.
 */
namespace CameraCompanion.NorraRia.Users
{
	public enum CollaboratorStatus
	{
		Unknown,
		Pending,
		Active
	}
}
