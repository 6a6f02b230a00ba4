// Stand-in for PCLStorage (not served here): the app's local storage as real folders and files
// under the app's data folder (environment TORROVIK_DATA, else LocalApplicationData/TorroVik),
// so that what is saved is found again after a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PCLStorage
{
    /// <summary>
    /// PCLStorage's CreationCollisionOption also has GenerateUniqueName and FailIfExists. This stub
    /// offers only these two, so callers here can ask neither for a unique name nor for a failure
    /// when the name is taken.
    /// </summary>
    public enum CreationCollisionOption { ReplaceExisting, OpenIfExists }

    public enum ExistenceCheckResult { NotFound, FileExists, FolderExists }

    /// <summary>
    /// PCLStorage's IFile also has OpenAsync, RenameAsync and MoveAsync; this stub keeps only the
    /// name, the path and DeleteAsync.
    /// </summary>
    public interface IFile
    {
        string Name { get; }
        string Path { get; }
        Task DeleteAsync(CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// PCLStorage's IFolder also has GetFoldersAsync and DeleteAsync, which this stub lacks.
    /// </summary>
    public interface IFolder
    {
        string Name { get; }
        string Path { get; }
        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default);
        Task<IFolder> GetFolderAsync(string name, CancellationToken cancellationToken = default);
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default);
        Task<IFile> GetFileAsync(string name, CancellationToken cancellationToken = default);
        Task<IList<IFile>> GetFilesAsync(CancellationToken cancellationToken = default);
        Task<ExistenceCheckResult> CheckExistsAsync(string name, CancellationToken cancellationToken = default);
    }

    public class FileSystem
    {
        public static FileSystem Current { get; } = new FileSystem();

        public IFolder LocalStorage => new LocalFolder(AppDataPath);

        public static string AppDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("TORROVIK_DATA");
                if (string.IsNullOrEmpty(path))
                    path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "TorroVik");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public static class FileExtensions
    {
        public static Task<string> ReadAllTextAsync(this IFile file) => File.ReadAllTextAsync(file.Path);

        public static Task WriteAllTextAsync(this IFile file, string contents) => File.WriteAllTextAsync(file.Path, contents);
    }

    class LocalFile : IFile
    {
        public LocalFile(string path) { Path = path; }
        public string Name => System.IO.Path.GetFileName(Path);
        public string Path { get; }

        public Task DeleteAsync(CancellationToken cancellationToken = default)
        {
            if (!File.Exists(Path)) throw new FileNotFoundException(Path);
            File.Delete(Path);
            return Task.CompletedTask;
        }
    }

    class LocalFolder : IFolder
    {
        public LocalFolder(string path) { Path = path; }
        public string Name => System.IO.Path.GetFileName(Path);
        public string Path { get; }

        public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default)
        {
            string path = System.IO.Path.Combine(Path, desiredName);
            if (option == CreationCollisionOption.ReplaceExisting && Directory.Exists(path)) Directory.Delete(path, true);
            Directory.CreateDirectory(path);
            return Task.FromResult<IFolder>(new LocalFolder(path));
        }

        public Task<IFolder> GetFolderAsync(string name, CancellationToken cancellationToken = default)
        {
            string path = System.IO.Path.Combine(Path, name);
            if (!Directory.Exists(path)) throw new DirectoryNotFoundException(path);
            return Task.FromResult<IFolder>(new LocalFolder(path));
        }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option, CancellationToken cancellationToken = default)
        {
            string path = System.IO.Path.Combine(Path, desiredName);
            if (option == CreationCollisionOption.ReplaceExisting || !File.Exists(path)) File.WriteAllText(path, "");
            return Task.FromResult<IFile>(new LocalFile(path));
        }

        public Task<IFile> GetFileAsync(string name, CancellationToken cancellationToken = default)
        {
            string path = System.IO.Path.Combine(Path, name);
            if (!File.Exists(path)) throw new FileNotFoundException(path);
            return Task.FromResult<IFile>(new LocalFile(path));
        }

        public Task<IList<IFile>> GetFilesAsync(CancellationToken cancellationToken = default) =>
            Task.FromResult<IList<IFile>>(Directory.GetFiles(Path).OrderBy(p => p).Select(p => (IFile)new LocalFile(p)).ToList());

        public Task<ExistenceCheckResult> CheckExistsAsync(string name, CancellationToken cancellationToken = default)
        {
            string path = System.IO.Path.Combine(Path, name);
            return Task.FromResult(File.Exists(path) ? ExistenceCheckResult.FileExists
                : Directory.Exists(path) ? ExistenceCheckResult.FolderExists : ExistenceCheckResult.NotFound);
        }
    }
}
