// Stand-in for the SimpleJSON library (the maker's copy in DalriVex.Center.SimpleJSON): real JSON, parsed by System.Text.Json.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace DalriVex.Center.SimpleJSON
{
    public abstract class JSONNode
    {
        private static readonly JsonDocumentOptions ParseOptions = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip
        };

        // A missing key reads as a node that == null; assigning through it creates the object.
        public virtual JSONNode this[string key]
        {
            get { return new JSONLazyCreator(this, key); }
            set { }
        }

        public virtual JSONNode this[int index]
        {
            get { return new JSONLazyCreator(null, null); }
        }

        public virtual string Value
        {
            get { return string.Empty; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        public virtual IEnumerable<JSONNode> Children
        {
            get { yield break; }
        }

        public virtual double AsDouble
        {
            get
            {
                double v;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0;
            }
        }

        public int AsInt
        {
            get { return (int)AsDouble; }
        }

        public float AsFloat
        {
            get { return (float)AsDouble; }
        }

        public virtual bool AsBool
        {
            get
            {
                bool b;
                // A non-boolean value such as "yes" falls back to the number and gives false,
                // where SimpleJSON gives true for any non-empty value.
                return bool.TryParse(Value, out b) ? b : AsDouble != 0.0;
            }
        }

        public JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        public JSONObject AsObject
        {
            get { return this as JSONObject; }
        }

        internal abstract void WriteTo(StringBuilder sb);

        public override string ToString()
        {
            var sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        public static JSONNode Parse(string aJSON)
        {
            using (JsonDocument doc = JsonDocument.Parse(aJSON, ParseOptions))
            {
                return FromElement(doc.RootElement);
            }
        }

        private static JSONNode FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JSONObject();
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        obj[p.Name] = FromElement(p.Value);
                    }
                    return obj;
                case JsonValueKind.Array:
                    var arr = new JSONArray();
                    foreach (JsonElement item in e.EnumerateArray())
                    {
                        arr.Add(FromElement(item));
                    }
                    return arr;
                case JsonValueKind.String:
                    return new JSONString(e.GetString());
                case JsonValueKind.Number:
                    return new JSONNumber(e.GetDouble());
                case JsonValueKind.True:
                    return new JSONBool(true);
                case JsonValueKind.False:
                    return new JSONBool(false);
                default:
                    return new JSONNull();
            }
        }

        private static bool IsNullLike(JSONNode a)
        {
            return ReferenceEquals(a, null) || a is JSONNull || a is JSONLazyCreator;
        }

        public static implicit operator JSONNode(string s)
        {
            return s == null ? (JSONNode)new JSONNull() : new JSONString(s);
        }

        public static implicit operator JSONNode(int n)
        {
            return new JSONNumber(n);
        }

        public static implicit operator JSONNode(double n)
        {
            return new JSONNumber(n);
        }

        public static implicit operator JSONNode(bool b)
        {
            return new JSONBool(b);
        }

        public static implicit operator string(JSONNode d)
        {
            return IsNullLike(d) ? null : d.Value;
        }

        public static implicit operator int(JSONNode d)
        {
            return IsNullLike(d) ? 0 : d.AsInt;
        }

        public static bool operator ==(JSONNode a, string b)
        {
            if (b == null)
            {
                return IsNullLike(a);
            }
            return !IsNullLike(a) && a.Value == b;
        }

        public static bool operator !=(JSONNode a, string b)
        {
            return !(a == b);
        }

        public static bool operator ==(JSONNode a, object b)
        {
            string s = b as string;
            if (s != null)
            {
                return a == s;
            }
            if (IsNullLike(a) && (b == null || (b is JSONNode && IsNullLike((JSONNode)b))))
            {
                return true;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }
    }
}
