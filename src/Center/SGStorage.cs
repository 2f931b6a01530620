/*
 * Keeps a local copy of remote configuration files and passes each one to the type that reads it.
 * UpdateStorage builds one DataContainer per receiver type from its RecieveFrom attribute, sorts
 * the containers by file name and asks SGBackend for the file list; the reply starts the Load
 * coroutine on this component. Load compares each listed file's version and etag with
 * metadata.json under persistentDataPath/storage, writes only changed files, and calls Deliver,
 * which reads the local copy and hands it to a new receiver instance. IsDone turns true only after
 * every enabled container has been delivered and the metadata file has been rewritten.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DalriVex.Center.SimpleJSON;
using DalriVex.Center.Storage;
using UnityEngine;


namespace DalriVex.Center
{
	/// <summary>
	/// Remote configuration files: asks the backend for the file list, keeps an encrypted copy of
	/// each file with its metadata, and hands every file to its [RecieveFrom] receiver. When the
	/// backend can't be reached the cached copies are used.
	/// </summary>
	public class SGStorage : MonoBehaviour
	{
		private const string METADATA_FILE = "metadata.json";

		private static SGStorage instance;

		/// <summary>
		/// Created on first use on its own GameObject, kept across scene loads so coroutines
		/// started on it are not stopped by a scene change.
		/// </summary>
		public static SGStorage Instance
		{
			get
			{
				if (instance == null)
				{
					var go = new GameObject("SGStorage");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<SGStorage>();
				}
				return instance;
			}
		}

		public List<DataContainer> Containers { get; private set; }
		public bool IsDone { get; private set; }
		public bool IsLoadedLocally { get; private set; }

		/// <summary>
		/// Share of the enabled files handed to their receivers, 0..1.
		/// </summary>
		public float Progress
		{
			get
			{
				// Failed counts as finished just like Loaded, so progress reaches 1 even when
				// files fail; with no enabled containers it reports 1. For example, 3 of 4 enabled
				// containers Loaded or Failed gives 0.75.
				var enabled = Containers.Where(o => o.IsEnabled).ToList();
				return enabled.Count == 0 ? 1f : enabled.Count(o => o.DataStatus == DataStatus.Loaded || o.DataStatus == DataStatus.Failed) / (float)enabled.Count;
			}
		}

		public bool HasErrors
		{
			// Any enabled container not yet Loaded counts, so this is also true while loading is
			// still under way.
			get { return Containers.Any(o => o.IsEnabled && o.DataStatus != DataStatus.Loaded); }
		}

		static string StoragePath(string fileName)
		{
			return Path.Combine(Application.persistentDataPath, "storage", fileName);
		}

		public void UpdateStorage(List<Type> recievers)
		{
			// Resets all state so a repeated call starts over; Containers is replaced rather than
			// cleared.
			IsDone = false;
			IsLoadedLocally = false;
			Containers = new List<DataContainer>();
			foreach (var type in recievers)
			{
				var attr = (RecieveFromAttribute)Attribute.GetCustomAttribute(type, typeof(RecieveFromAttribute));
				Containers.Add(new DataContainer(type, attr.FileName, attr.IsEnabledByDefault));
			}
			// Ordered by file name, so Base_stats.csv reaches its receiver before Weapon_stats.csv.
			Containers.Sort((a, b) => string.Compare(a.FileName, b.FileName, StringComparison.OrdinalIgnoreCase));
			// The callback receives the backend's reply; Load treats a null reply, or a result
			// other than "0", as the server being unreachable.
			SGBackend.StorageLoad(node => StartCoroutine(Load(node)));
		}

		IEnumerator Load(JSONNode node)
		{
			var metadata = ReadMetadata();
			var items = new Dictionary<string, JSONNode>();
			if (node != null && node["result"].Value == "0")
			{
				// Indexed by file name; a later entry with the same name replaces an earlier one.
				foreach (JSONNode item in node["data"].Children)
					items[item["filename"].Value] = item;
			}
			else
			{
				Debug.LogWarning("[SGStorage] Server is unavailable, cached files are used");
				IsLoadedLocally = true;
			}

			// Disabled containers stay LoadingNotStarted and are never delivered; Progress and
			// HasErrors ignore them, so they do not hold those values back.
			foreach (var container in Containers.Where(o => o.IsEnabled))
			{
				container.DataStatus = DataStatus.Loading;
				var path = StoragePath(container.FileName);
				JSONNode cached = metadata[container.FileName];
				JSONNode item;
				if (items.TryGetValue(container.FileName, out item))
				{
					var remote = new StorageMetadata(item);
					// The cached copy counts as current only when both version and etag match and
					// the file still exists on disk; a deleted file forces a new write even when
					// the metadata matches.
					var actual = cached != null && new StorageMetadata(cached).Version == remote.Version
						&& new StorageMetadata(cached).Etag == remote.Etag && LocalStorage.IsFileExists(path);
					// Actual when current, Outdated when older metadata exists, HasNo when there
					// was none.
					container.MetadataStatus = actual ? MetadataStatus.Actual : cached != null ? MetadataStatus.Outdated : MetadataStatus.HasNo;
					if (!actual)
					{
						var content = new ContainerItem(item);
						// Content may come inline in the reply and is downloaded only when it is
						// empty and a link is given. A failed download leaves Content null, so
						// neither the file nor its metadata is replaced, and any older copy is
						// delivered instead.
						if (string.IsNullOrEmpty(content.Content) && !string.IsNullOrEmpty(content.Link))
						{
							var www = new WWW(content.Link);
							yield return www;
							content.Content = www.error == null ? www.text : null;
						}
						if (content.Content != null)
						{
							LocalStorage.WriteTextToFile(path, content.Content);
							// Metadata is updated only after the file is written, so the stored
							// version never describes content that was not saved.
							metadata[container.FileName] = remote.GetJsonNode();
						}
					}
				}
				else if (cached != null)
				{
					container.MetadataStatus = MetadataStatus.Actual;
				}
				Deliver(container, path);
			}
			// Metadata for all files is saved once, after every container has been handled.
			LocalStorage.WriteTextToFile(StoragePath(METADATA_FILE), metadata.ToString());
			IsDone = true;
		}

		/// <summary>
		/// Any failure (no local copy, a read error, or the receiver's constructor or Recieve
		/// throwing) marks only this container Failed and keeps its exception, so the other files
		/// still load. A new receiver is created for every delivery, and a non-public parameterless
		/// constructor is allowed.
		/// </summary>
		static void Deliver(DataContainer container, string path)
		{
			try
			{
				if (!LocalStorage.IsFileExists(path))
					throw new FileNotFoundException("No copy of " + container.FileName);
				container.Data = LocalStorage.ReadTextFromFile(path);
				((IDataReciever)Activator.CreateInstance(container.DataReciever, true)).Recieve(container.Data);
				container.DataStatus = DataStatus.Loaded;
			}
			catch (Exception e)
			{
				container.Exception = e;
				container.DataStatus = DataStatus.Failed;
				Debug.LogErrorFormat("[SGStorage] {0}: {1}", container, e);
			}
		}

		/// <summary>
		/// Returns an empty JSON object when the file is missing or cannot be parsed, so Load then
		/// sees no cached metadata for any file.
		/// </summary>
		static JSONNode ReadMetadata()
		{
			try
			{
				var path = StoragePath(METADATA_FILE);
				if (LocalStorage.IsFileExists(path))
					return JSONNode.Parse(LocalStorage.ReadTextFromFile(path));
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			return new JSONObject();
		}
	}
}
