/*
 * File properties listed under one root directory, with their count.
 */
using System.Collections.Generic;
using RENRITIA;

namespace DM
{
    public interface IFiles
    {
        string RootDirectory { get; }
        IEnumerable<FileProperties> FilesProperties { get; }
        long Count { get; }
    }
}
