/*
 * Holds a user id and password, joins them as "uid:pwd" and Base64-encodes that UTF-8 text. Parse
 * reverses the joined form, and equality compares both strings rather than references.
 */
using System;
using System.Text;

namespace DalriVex.FlatArmy2.Character
{
    public class CredentialsInfo
    {
        public CredentialsInfo(string uid, string pwd)
        {
            Uid = uid;
            Pwd = pwd;
        }

        public string Pwd { get; set; }

        public string Uid { get; set; }

        public string Pair
        {
            get { return Uid + ":" + Pwd; }
        }

        public string Base64String
        {
            // For Uid "a" and Pwd "b", Pair is "a:b" and this yields "YTpi".
            get { return Convert.ToBase64String(Encoding.UTF8.GetBytes(Pair)); }
        }

        public bool IsValid
        {
            get { return !String.IsNullOrEmpty(Uid) && !String.IsNullOrEmpty(Pwd); }
        }

        public static bool operator ==(CredentialsInfo a, CredentialsInfo b)
        {
            // ReferenceEquals first covers two nulls or the same object; the casts to object below
            // test for null without re-entering this operator.
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }

            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator !=(CredentialsInfo a, CredentialsInfo b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            CredentialsInfo other = obj as CredentialsInfo;

            // This goes through the overloaded operator, which returns true here only when other
            // is null, so Equals is never re-entered.
            if (other == (CredentialsInfo)null)
            {
                return false;
            }
            else
            {
                return other.Uid == this.Uid && other.Pwd == this.Pwd;
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Parse AUTHKEAY BASE 64 decoded.
        /// </summary>
        public static CredentialsInfo Parse(string data)
        {
            // Empty pieces are dropped, so "uid:" or ":pwd" give one item and throw, and a
            // password containing a colon gives three items and also throws.
            var items = data.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
            if (items.Length == 2)
            {
                return new CredentialsInfo(items[0], items[1]);
            }
            else
            {
                throw new Exception("[CredentialsInfo new] Parse FAILED");
            }
        }
    }
}
