using Microsoft.SharePoint;

namespace SiteProjects.Classes
{
    /// <summary>
    /// This class is for checking if Item is Folder Or Document Library.
    /// </summary>
    public static class SPExtensions
    {       
        /// <summary>
        /// Determines whether the specified item is a Folder.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>
        /// 	<c>true</c> if the specified item is a Folder; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsFolder(this SPListItem item)
        {
            // True for any item that has a folder object, which holds for folder items.
            return null != item.Folder;
        }

        /// <summary>
        /// Determines whether the specified list is a Document library.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns>
        /// 	<c>true</c> if the specified list is a document library; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsDocumentLibrary(this SPList list)
        {
            // Only lists whose base type is a document library count; other lists return false.
            return list.BaseType == SPBaseType.DocumentLibrary;
        }
    }
}
