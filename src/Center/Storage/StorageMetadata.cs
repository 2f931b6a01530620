/*
 * Holds the version, file name, etag and public link read from a JSON metadata object and writes
 * them back under the same four keys, so GetJsonNode round-trips what the constructor read.
 */
using DalriVex.Center.SimpleJSON;


namespace DalriVex.Center.Storage
{
	public struct StorageMetadata
	{
		private const string VERSION = "version";
		private const string FILE_NAME = "filename";
		private const string ETAG = "etag";
		private const string PUBLIC_LINK = "public_link";

		/// <summary>
		/// Chaining to this() zeroes every auto-property first, which a struct constructor needs
		/// before assigning them.
		/// </summary>
		public StorageMetadata(JSONNode metadataNode) : this()
		{
			Version = (string)metadataNode[VERSION];
			FileName = (string)metadataNode[FILE_NAME];
			Etag = (string)metadataNode[ETAG];
			PublicLink = (string)metadataNode[PUBLIC_LINK];
		}

		public string Version { get; private set; }
		public string FileName { get; private set; }
		public string Etag { get; private set; }
		public string PublicLink { get; private set; }

		public JSONNode GetJsonNode()
		{
			var metadataNode = new JSONObject();
			metadataNode.Add(VERSION, new JSONString(Version));
			metadataNode.Add(FILE_NAME, new JSONString(FileName));
			metadataNode.Add(ETAG, new JSONString(Etag));
			metadataNode.Add(PUBLIC_LINK, new JSONString(PublicLink));
			return metadataNode;
		}
        #region Overriden
        /// <summary>
        /// The operators use the struct's default value equality, so two metadata values are equal
        /// only when all four strings match.
        /// </summary>
        public static bool operator ==(StorageMetadata first, StorageMetadata second)
        {
            return first.Equals(second);
        }

        public static bool operator !=(StorageMetadata first, StorageMetadata second)
        {
            return first.Equals(second) == false;
        }

        public override bool Equals(object obj)
        {
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion
    }
}
