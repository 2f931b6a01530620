/*
 * Tests LocalStorage's file round trip: written text does not appear as plain UTF-8 and reads back
 * unchanged. A file written by another run reads back when the same device id is set, and a file
 * that cannot be read throws and is deleted.
 */
using System.IO;
using System.Text;
using DalriVex.Center.Storage;
using UnityEngine;
using Xunit;

namespace DalriVex.Tests
{
    public class LocalStorageTests : GameTest
    {
        [Fact]
        public void AFileIsWrittenEncryptedAndReadBack()
        {
            var path = Path.Combine(DataPath, "storage", "Maps.csv");

            LocalStorage.WriteTextToFile(path, "Key;Name\nmap1;Village");

            // The stored bytes, decoded as UTF-8, must not contain the plain text.
            Assert.DoesNotContain("Village", Encoding.UTF8.GetString(File.ReadAllBytes(path)));
            Assert.Equal("Key;Name\nmap1;Village", LocalStorage.ReadTextFromFile(path));
        }

        [Fact]
        public void AFileWrittenByAnEarlierRunIsReadable()
        {
            // tests/data/storage-earlier-run.bin was written by another process for this device id.
            SystemInfo.deviceUniqueIdentifier = "test-device";
            var path = Path.Combine(DataPath, "earlier.bin");
            Directory.CreateDirectory(DataPath);
            File.Copy(Path.Combine(TestData.Folder, "storage-earlier-run.bin"), path);

            // The device id is set before the read because the stored file was written for that
            // id.
            Assert.Equal("written by an earlier run", LocalStorage.ReadTextFromFile(path));
        }

        [Fact]
        public void AFileThatCannotBeReadIsDeleted()
        {
            var path = Path.Combine(DataPath, "broken.bin");
            Directory.CreateDirectory(DataPath);
            File.WriteAllText(path, "not a storage file");

            // The read throws, and the file is removed as part of that failure.
            Assert.ThrowsAny<System.Exception>(() => LocalStorage.ReadTextFromFile(path));
            Assert.False(File.Exists(path));
        }
    }
}
