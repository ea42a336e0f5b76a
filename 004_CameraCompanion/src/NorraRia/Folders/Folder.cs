/*
 * Immutable folder record with a required id and name.
 */
using Axis.Core.Contracts;

namespace CameraCompanion.NorraRia.Folders
{
    public class Folder
    {
        public Folder(string id, string name, string parentId)
        {
            Parameter.RequiresNotNullOrWhiteSpace(id);
            Parameter.RequiresNotNullOrWhiteSpace(name);

            Id = id;
            Name = name;
            // ParentId is never null; a missing parent is stored as an empty string.
            ParentId = parentId ?? string.Empty;
        }

        public string Id { get; }
        public string Name { get; }
        public string ParentId { get; }
    }
}
