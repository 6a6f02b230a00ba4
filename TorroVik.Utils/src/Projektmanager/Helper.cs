/*
 * The kinds of file that the online project manager keeps, and the file it hands back when the
 * user opens one.
 */
using System;

namespace TorroVik.Projektmanager.Helper
{
    public enum Enum_DataType
    {
        MigMag,
        MigMagWizardProject,
        Wig,
        WigSolution
    }

    public class ProjektFile
    {
        public Enum_DataType Type { get; set; }
        public string Content { get; set; }
    }

    public class OpenFileEventArgs : EventArgs
    {
        public OpenFileEventArgs(ProjektFile file) => File = file;

        public ProjektFile File { get; }
    }
}
