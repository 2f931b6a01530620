/*
 * Holds one stored file's name, enabled flag, receiving type, loading and metadata status, last
 * error and loaded text; the constructor starts it as not loaded with no metadata.
 */
using System;
using UnityEngine;


namespace DalriVex.Center.Storage
{
	[Serializable]
	public sealed class DataContainer
	{
		/// <summary>
		/// Only fileName and isEnabled are serialized by Unity; the remaining properties hold
		/// run-time state only.
		/// </summary>
		[SerializeField]
		string fileName;
		[SerializeField]
		bool isEnabled;

		public DataContainer(Type dataReciever, string fileName, bool isEnabled)
		{
			DataReciever = dataReciever;
			this.fileName = fileName;
			this.isEnabled = isEnabled;
			DataStatus = DataStatus.LoadingNotStarted;
			MetadataStatus = MetadataStatus.HasNo;
		}

		public Type DataReciever { get; private set; }
		public string FileName { get { return fileName; } }
		public bool IsEnabled { get { return isEnabled; } set { isEnabled = value; } }
		public DataStatus DataStatus { get; set; }
		public Exception Exception { get; set; }
		public string ExceptionMessage { get { return Exception != null ? Exception.Message : string.Empty; } }
		public MetadataStatus MetadataStatus { get; set; }
		public string Data { get; set; }

		/// <summary>
		/// Reports the metadata status, not the data status.
		/// </summary>
		public override string ToString()
		{
			return $"File: \"{FileName}\" has status: {MetadataStatus}";
		}
	}
}
