/*
 * Checks that ZipHelper.Zip produces a standard archive, readable by System.IO.Compression, with a
 * single entry named "data" that Unzip turns back into the same bytes, and that Unzip reads only
 * the first entry.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using DalriVex.Center;
using Xunit;

namespace DalriVex.Tests
{
    public class ZipHelperTests
    {
        [Fact]
        public void ZipMakesAStandardArchiveWithOneDataEntryThatUnzipReadsBack()
        {
            var text = Encoding.UTF8.GetBytes("{\"result\":\"ok\"}");

            var zipped = ZipHelper.Zip(text);

            using (var archive = new ZipArchive(new MemoryStream(zipped)))
            {
                var entry = Assert.Single(archive.Entries);
                Assert.Equal("data", entry.FullName);
            }
            Assert.Equal(text, ZipHelper.Unzip(zipped));
        }

        [Fact]
        public void UnzipReadsOnlyTheFirstEntry()
        {
            var stream = new MemoryStream();
            // leaveOpen is true, so the stream stays readable after the archive is disposed;
            // disposing writes the archive's directory, which ToArray then includes.
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                foreach (var name in new[] { "first", "second" })
                {
                    using (var writer = new StreamWriter(archive.CreateEntry(name).Open()))
                        writer.Write(name);
                }
            }

            Assert.Equal("first", Encoding.UTF8.GetString(ZipHelper.Unzip(stream.ToArray())));
        }
    }
}
