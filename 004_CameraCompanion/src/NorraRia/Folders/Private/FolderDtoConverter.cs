/*
 * Maps a folder DTO to a Folder, with a null parent id when Parent is null.
 */
using NorraRia.Folders;

namespace CameraCompanion.NorraRia.Folders.Private
{
	internal static class FolderDtoConverter
	{
        public static Folder ConvertFolder(FolderDto folderDto)
        {
	        return new Folder(folderDto.Id, folderDto.Name, folderDto.Parent?.Id);
        }
	}
}
