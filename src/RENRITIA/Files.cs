/*
 * Holds a root directory and a fixed list of FileProperties for the files under it, exposed
 * read-only, with a count.
 */
using System;
using DM;
using System.Collections.Generic;
using System.Linq;

namespace RENRITIA
{
    /** \class Files
     *  \brief Represents and instance of files organized relative
     *         to a specific root directory.
     */
    public class Files : IFiles
    {
        public Files(string _root_directory, IEnumerable<FileProperties> _files_properties)
        {
            RootDirectory = _root_directory;
            // ToList copies the sequence, so later changes to the caller's source do not show
            // here; a null sequence makes ToList throw ArgumentNullException.
            mFileProperties = _files_properties.ToList();
        }

        List<FileProperties> mFileProperties;

        /**
         *  \brief A list of FileProperties 
         *  
         *  Each instance is seperate
         */
        public IEnumerable<FileProperties> FilesProperties { get { return mFileProperties; } }

        /**
         *  \brief The root location of this drive
         *  
         *  may end in '/' or '\'
         */
        public String RootDirectory { get; }
        /// <summary>
        /// The count is an Int64, so lists longer than Int32.MaxValue can still be counted.
        /// </summary>
        public  Int64 Count { get { if (FilesProperties == null) return 0; else return FilesProperties.LongCount(); } }
    }
}
