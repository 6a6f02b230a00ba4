/*
 * Holds local folder and file names as constants; FolderTPSiData equals the SqData folder name
 * that SqData and SqDataHelper use as literals.
 */
namespace TorroVik.Utils.Constants
{
    public class Folder
    {
        public const string FolderTPSiData = "SqData";
        public const string FolderMigMagSolutions = "MigMagFolder";
        public const string FolderWigSolutions = "WigFolder";
        public const string FolderProjects = "ProjectFolder";
        public const string FileProjects = "ProjectFileProduction";
        public const string FolderFiles = "FolderFilesProduction";
    }
}
