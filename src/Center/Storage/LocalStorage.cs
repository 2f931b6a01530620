/*
 * Writes bytes or UTF-8 text to files as AES-encrypted, then BZip2-compressed data and reads them
 * back the same way. The key is rebuilt from the device id on every call, so a file can be read
 * only while that id is unchanged. Read and write failures delete the file before rethrowing.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;


namespace DalriVex.Center.Storage
{
	public static class LocalStorage
	{
		private const int AES_KEY_SIZE = 32;
		private const int BITS_IN_BYTE = 8;

		public static bool IsFileExists(string filePath)
		{
			return File.Exists(filePath);
		}

		public static void WriteTextToFile(string filePath, string text)
		{
			WriteDataToFile(filePath, Encoding.UTF8.GetBytes(text));
		}

		public static void WriteDataToFile(string filePath, byte[] data)
		{
			try
			{
				if(!File.Exists(filePath))
				{
					var parentDirectory = new FileInfo(filePath).Directory.FullName;
					if (!Directory.Exists(parentDirectory))
						Directory.CreateDirectory(parentDirectory);
				}

				// OpenWrite keeps existing contents, so the length is reset to zero to stop a
				// shorter new file from ending in old bytes.
				using(var fileStream = File.OpenWrite(filePath))
				{
					fileStream.SetLength(0);
					WriteDataToStream(fileStream, data);
				}
			}
			catch (Exception exception)
			{
				DeleteFile(filePath);

				Debug.LogWarning($"[{nameof(SGStorage)}.{nameof(LocalStorage)}.{nameof(WriteDataToFile)}] File writing failed!");

				throw exception;
			}
		}

		public static string ReadTextFromFile(string filePath)
		{
			return Encoding.UTF8.GetString(ReadDataFromFile(filePath));
		}

		/// <summary>
		/// A missing file gives an empty array and a warning rather than an exception; one that
		/// fails to decompress or decrypt is deleted before the error is rethrown.
		/// </summary>
		public static byte[] ReadDataFromFile(string filePath)
		{
			try
			{
				if(!File.Exists(filePath))
				{
					Debug.LogWarningFormat($"[{nameof(SGStorage)}.{nameof(LocalStorage)}.{nameof(ReadDataFromFile)}] File not found:\r\n{{0}}", filePath);
					return new byte[0];
				}

				using(var fileStream = File.OpenRead(filePath))
				{
					return ReadDataFromStream(fileStream);
				}
			}
			catch (Exception exception)
			{
				DeleteFile(filePath);

				Debug.LogWarning($"[{nameof(SGStorage)}.{nameof(LocalStorage)}.{nameof(ReadDataFromFile)}] File reading failed!");

				throw exception;
			}
		}

		public static void DeleteFile(string filePath)
		{
			try
			{
				if (IsFileExists(filePath))
					File.Delete(filePath);
			}
			catch (Exception exception)
			{
				Debug.LogWarning($"[{nameof(SGStorage)}.{nameof(LocalStorage)}.{nameof(DeleteFile)}] File deleting failed!");

				throw exception;
			}
		}

		/// <summary>
		/// The same device id always seeds the same sequence, so writing and reading produce the
		/// same 32-byte key.
		/// </summary>
		private static byte[] GenerateAesKey()
		{
			var key = new byte[AES_KEY_SIZE];
			var randomSeed = BaseWebClient.GetDeviceId();
			// Seeded from the id's bytes: string.GetHashCode differs from run to run on .NET.
			System.Random randomManaged = new System.Random(BitConverter.ToInt32(SHA256.HashData(Encoding.UTF8.GetBytes(randomSeed)), 0));
			randomManaged.NextBytes(key);
			return key;
		}

		/// <summary>
		/// The stored layout is a 16-byte IV followed by the ciphertext, all compressed. With the
		/// default PKCS7 padding a 20-byte input becomes 32 bytes of ciphertext, so 48 bytes go to
		/// the compressor.
		/// </summary>
		private static void WriteDataToStream(Stream fileStream, byte[] data)
		{
			byte[] encryptedData;
			using (var aesManaged = new AesCryptoServiceProvider())
			{
				var aesKey = GenerateAesKey();
				aesManaged.KeySize = aesKey.Length * BITS_IN_BYTE;
				aesManaged.Key = aesKey;

				// A fresh random IV per write makes equal data encrypt differently each time.
				var iv = new byte[aesManaged.BlockSize / BITS_IN_BYTE];
				using (var randomGenerator = RandomNumberGenerator.Create())
				{
					randomGenerator.GetBytes(iv);
				}
				aesManaged.IV = iv;

				var encryptor = aesManaged.CreateEncryptor();
				var encryptedDataContent = encryptor.TransformFinalBlock(data, 0, data.Length);
				encryptedData = new byte[iv.Length + encryptedDataContent.Length];
				Array.Copy(iv, 0, encryptedData, 0, iv.Length);
				Array.Copy(encryptedDataContent, 0, encryptedData, iv.Length, encryptedDataContent.Length);
			}

			using (var compressor = new ICSharpCode.SharpZipLib.BZip2.BZip2OutputStream(fileStream))
			{
				// The compressor must not close fileStream, which the caller's using block owns;
				// Close ends the BZip2 stream so its final block is written.
				compressor.IsStreamOwner = false;
				using (var binaryWriter = new BinaryWriter(compressor))
				{
					binaryWriter.Write(encryptedData);
				}
				compressor.Close();
			}
		}

		private static byte[] ReadDataFromStream(Stream fileStream)
		{
			byte[] dataBlockDecompressed;

			var byteList = new System.Collections.Generic.List<Byte>();

			using (var decompressor = new ICSharpCode.SharpZipLib.BZip2.BZip2InputStream(fileStream))
			{
				using (var binaryReader = new BinaryReader(decompressor))
				{
					// Reads byte by byte until EndOfStreamException, buffering the whole
					// decompressed block.
					while (true)
					{
						try
						{
							byteList.Add(binaryReader.ReadByte());
						}
						catch (EndOfStreamException)
						{
							dataBlockDecompressed = byteList.ToArray();
							break;
						}
					}
				}
			}

			using (var aesManaged = new AesCryptoServiceProvider())
			{
				var aesKey = GenerateAesKey();
				aesManaged.KeySize = aesKey.Length * BITS_IN_BYTE;
				aesManaged.Key = aesKey;

				var iv = new byte[aesManaged.BlockSize / BITS_IN_BYTE];
				// The first 16 bytes are the IV stored by WriteDataToStream; the rest is decrypted
				// with the rebuilt key.
				Array.Copy(dataBlockDecompressed, 0, iv, 0, iv.Length);
				aesManaged.IV = iv;

				var decryptor = aesManaged.CreateDecryptor();
				var decryptedData = decryptor.TransformFinalBlock(dataBlockDecompressed, iv.Length, dataBlockDecompressed.Length - iv.Length);

				return decryptedData;
			}
		}
	}
}
