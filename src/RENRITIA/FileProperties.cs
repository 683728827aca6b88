/*
 * Records a file's last write time in UTC and its size, read from disk when the value is built.
 * Both constructors first set every field to a default and then call Init. Init fills the fields
 * only if the file exists, so for a missing file Path stays an empty FilePath and Size stays 0.
 */
using System;
using DM;
using System.IO;

namespace RENRITIA
{
    public struct FileProperties
    {
        public DateTime ModifiedAt;
        public long Size;
        public FilePath Path;
        public String CheckSum;

        public FileProperties(string _root, string _relative)
        {
            var xpath = new FilePath
            {
                Root = _root,
                Relative = _relative
            };

            // A struct constructor must assign every field before it can call an instance method
            // such as Init, so these defaults come first.
            Path = new FilePath();
            ModifiedAt = new DateTime();
            Size = 0;
            CheckSum = "";
            Init(xpath);

        }
        public FileProperties(FilePath _path)
        {
            Path = new FilePath();
            ModifiedAt = new DateTime();
            Size = 0;
            CheckSum = "";
            Init(_path);
        }

        void Init(FilePath _path)
        {
            // A missing file returns early, leaving every field at its default.
            if (!File.Exists(_path.FullPath()))
                return;

            Path = _path;
            var fileInfo = new FileInfo(Path.FullPath());

            ModifiedAt = fileInfo.LastWriteTimeUtc;
            Size = fileInfo.Length;
            CheckSum = "";
        }
    }
}
