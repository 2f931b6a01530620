/*
 * Marks a type with the file name it receives data from and whether that file starts enabled; the
 * one-argument constructor enables it.
 */
using System;


namespace DalriVex.Center
{
	public class RecieveFromAttribute : Attribute
	{
		public RecieveFromAttribute(string fileName)
		{
			FileName = fileName;
			IsEnabledByDefault = true;
		}

		public RecieveFromAttribute(string fileName, bool isEnabledByDefault)
		{
			FileName = fileName;
			IsEnabledByDefault = isEnabledByDefault;
		}

		public string FileName { get; private set; }
		public bool IsEnabledByDefault { get; private set; }
	}
}
