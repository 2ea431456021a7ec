// Stands in for the shared CommonUtils library (CommonUtils.OsFiles), which is not in this
// repository and which no registry serves. Only the members that the program calls are here.
using System.IO;

namespace CommonUtils.OsFiles
{
    public interface IFileSystem
    {
        void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs);
    }

    public interface IDirectoryInfoWrapper
    {
        bool Exists(string path);
        void Create(string path);
        string[] GetFiles(string path);
        string[] GetDirectories(string path);
    }

    public class DirectoryInfoWrapper : IDirectoryInfoWrapper
    {
        public bool Exists(string path)
        {
            return new DirectoryInfo(path).Exists;
        }

        public void Create(string path)
        {
            new DirectoryInfo(path).Create();
        }

        public string[] GetFiles(string path)
        {
            return Directory.GetFiles(path);
        }

        public string[] GetDirectories(string path)
        {
            return Directory.GetDirectories(path);
        }
    }

    public class FileSystem : IFileSystem
    {
        private IDirectoryInfoWrapper m_directoryInfo;

        public FileSystem(IDirectoryInfoWrapper directoryInfo)
        {
            m_directoryInfo = directoryInfo;
        }

        /// <summary>
        /// Creates destDirName and copies every file of sourceDirName into it, overwriting what is
        /// there; with copySubDirs, does the same for every subfolder.
        /// </summary>
        public void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            if (!m_directoryInfo.Exists(sourceDirName))
            {
                throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
            }

            m_directoryInfo.Create(destDirName);
            foreach (string file in m_directoryInfo.GetFiles(sourceDirName))
            {
                File.Copy(file, Path.Combine(destDirName, Path.GetFileName(file)), true);
            }

            if (copySubDirs)
            {
                foreach (string subDir in m_directoryInfo.GetDirectories(sourceDirName))
                {
                    DirectoryCopy(subDir, Path.Combine(destDirName, Path.GetFileName(subDir)), copySubDirs);
                }
            }
        }
    }
}
