/*
 * Checks the configuration types. A directories collection lists file sets by root path and
 * refuses the same set twice. FileProperties reads a file's size and last write time, and it falls
 * back to default values when the file does not exist.
 */
using System;
using System.IO;
using DM;
using RENRITIA;
using Xunit;

namespace DM.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void DirectoriesListFilesByRoot()
        {
            IConfigurationFactory factory = new ConfigurationFactory();
            IDirectories directories = factory.CreateDirectories();
            FileProperties missing = new FileProperties("/no/such/", "file.dcm");
            // The same missing file is passed twice and Count is 2, so file entries are not
            // deduplicated.
            IFiles first = factory.CreateFiles("/data/a/", new[] { missing, missing });
            IFiles second = new EnumerableConfigurationFactory().CreateFiles("/data/b/", new[] { missing });

            Assert.True(directories.Add(first));
            // Adding the same IFiles again returns false and leaves Count at 2.
            Assert.False(directories.Add(first));
            Assert.True(directories.Add(second));

            Assert.Equal(2, directories.Count);
            Assert.Equal(new[] { "/data/a/", "/data/b/" }, directories.DirectoryPaths);
            Assert.Equal(2, first.Count);
            // GetFiles returns the very collection held by the IFiles, not a copy.
            Assert.Same(first.FilesProperties, directories.GetFiles("/data/a/"));
            Assert.Equal(1, second.Count);
            Assert.Same(second.FilesProperties, directories.GetFiles("/data/b/"));

            IDataConfiguration configuration = new DataFactory().CreateDataConfiguration();
            configuration.RootDirectories = directories;
            Assert.Same(directories, configuration.RootDirectories);
        }

        [Fact]
        public void FilePropertiesReadAnExistingFile()
        {
            string root = Path.GetTempPath();
            string relative = Guid.NewGuid() + ".dcm";
            // The file gets 123 zero bytes, so Size can be checked against a known value.
            File.WriteAllBytes(root + relative, new byte[123]);
            try
            {
                var properties = new FileProperties(root, relative);

                Assert.Equal(123, properties.Size);
                Assert.Equal(File.GetLastWriteTimeUtc(root + relative), properties.ModifiedAt);
                Assert.Equal(root + relative, properties.Path.FullPath());
            }
            finally
            {
                File.Delete(root + relative);
            }

            var missing = new FileProperties(new FilePath(root, relative));
            // For the deleted file the test expects size 0, a default DateTime and a null
            // Path.Root, even though a root was passed in.
            Assert.Equal((0L, new DateTime(), (string)null), (missing.Size, missing.ModifiedAt, missing.Path.Root));
        }
    }
}
