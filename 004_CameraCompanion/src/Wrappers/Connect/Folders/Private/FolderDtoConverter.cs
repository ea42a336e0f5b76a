/*
 * Maps a folder DTO to a Folder, giving a null parent id when the DTO has no parent.
 */
using NorraRia.Folders;
using CameraCompanion.NorraRia.Folders;

namespace CameraCompanion.Wrappers.Connect.Folders.Private
{
    internal static class FolderDtoConverter
    {
        public static Folder ConvertFolder(FolderDto folderDto)
        {
            return new Folder(folderDto.Id, folderDto.Name, folderDto.Parent?.Id);
        }
    }
}
