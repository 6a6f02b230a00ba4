/*
 * The online project manager, reached only by a logged-in user: it stores a solution of a given
 * type, or lists stored files and raises openFile for the chosen one. Sign-in is a stand-in that
 * never logs in, so only what its callers compile against is here.
 */
using System;
using TorroVik.Projektmanager.Helper;
using Xamarin.Forms;

namespace TorroVik.Projektmanager
{
    public class ProjektmanagerPage : ContentPage
    {
        public event EventHandler<OpenFileEventArgs> openFile;

        /// <summary>Stores content of the given type.</summary>
        public ProjektmanagerPage(Enum_DataType type, string content)
        {
            dataType = type;
            solution = content;
        }

        /// <summary>Lists the stored files of the given type to open one; the WIG wizard also passes
        /// which file actions to offer and a start folder.</summary>
        public ProjektmanagerPage(string title, Enum_DataType type, string info, bool closeOnOpen = false,
            bool canDelete = false, bool canRename = false, bool canCreateFolder = false, string folder = "")
        {
            Title = title;
            dataType = type;
        }

        private readonly Enum_DataType dataType;
        private readonly string solution;
    }
}
