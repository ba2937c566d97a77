using UnityEngine;

namespace QuameVio.BubbleShooter
{
    /// <summary>
    /// Reads and writes levels in one storage format; each format names where its files live.
    /// </summary>
    public abstract class BaseLevelLoader
    {
        public abstract string DataPath { get; }
        public abstract string ResourcesPath { get; }
        public abstract string FileExtension { get; }

        public abstract void Save(string filePath, ILevelData levelData);
        public abstract bool TryLoadFromDownloadManager(string filename, out ILevelData levelData);
        public abstract bool TryLoadFromAbsolutePath(string absolutePath, out ILevelData levelData);
        public abstract bool TryToBytes(ILevelData levelData, out byte[] bytes);
        public abstract bool TryLoad(TextAsset levelTextAsset, out ILevelData levelData);
        public abstract bool TryLoad(byte[] bytes, out ILevelData levelData);

        /// <summary>
        /// Gives the name with this format's extension, adding it when the name lacks it.
        /// </summary>
        public string CorrectFileExtension(string filename)
        {
            if (string.IsNullOrEmpty(filename) || filename.EndsWith(FileExtension))
                return filename;
            return filename + FileExtension;
        }
    }
}
