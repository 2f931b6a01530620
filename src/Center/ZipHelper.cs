/*
 * Packs a byte array into a single-entry in-memory zip archive and unpacks it again. Zip writes
 * the bytes as one entry named "data" at compression level 3. Unzip reads only the first entry of
 * the archive and ignores its name, so the two work as a pair.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace DalriVex.Center
{
  internal class ZipHelper
  {
    #region zip

    internal static byte[] Zip(byte[] bytes)
    {
      using (var memoryStreamIn = new MemoryStream(bytes))
      {
        using (var outStream = new MemoryStream())
        {
          using (var zipOutputStream = new ZipOutputStream(outStream))
          {
            zipOutputStream.SetLevel(3);
            ZipEntry entry = new ZipEntry("data")
            {
              DateTime = DateTime.Now
            };
            zipOutputStream.PutNextEntry(entry);
            StreamUtils.Copy(memoryStreamIn, zipOutputStream, new byte[4096]);
            zipOutputStream.CloseEntry();
            // Close writes the archive's closing records; turning off IsStreamOwner first keeps
            // outStream open so ToArray below can read the finished archive.
            zipOutputStream.IsStreamOwner = false;
            zipOutputStream.Close();
          }
          return outStream.ToArray();
        }
      }
    }

    #endregion

    #region unzip

    internal static byte[] Unzip(byte[] bytes)
    {
      using (var memoryStreamIn = new MemoryStream(bytes))
      {
        using (var zipIn = new ZipInputStream(memoryStreamIn))
        {
          // Moves to the first entry; any later entries in the archive are never read.
          zipIn.GetNextEntry();
          using (var memoryStreamOut = new MemoryStream())
          {
            StreamUtils.Copy(zipIn, memoryStreamOut, new byte[4096]);
            return memoryStreamOut.ToArray();
          }
        }
      }
    }

    #endregion
  }
}
