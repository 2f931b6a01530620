// Stand-in for Photon LoadBalancing's AuthenticationValues and CustomAuthenticationType: plain values (the stand-in server accepts any).
using System;

namespace ExitGames.Client.Photon.LoadBalancing
{
    public enum CustomAuthenticationType : byte
    {
        Custom = 0,
        None = byte.MaxValue
    }

    public class AuthenticationValues
    {
        public AuthenticationValues()
        {
            AuthType = CustomAuthenticationType.None;
        }

        public AuthenticationValues(string userId)
            : this()
        {
            UserId = userId;
        }

        public string UserId { get; set; }

        public CustomAuthenticationType AuthType { get; set; }

        // "key=value" pairs joined by '&', escaped.
        public string AuthGetParameters { get; set; }

        /// <summary>
        /// A null key or value becomes empty here; Photon passes them straight to
        /// Uri.EscapeDataString, which throws on null.
        /// </summary>
        public virtual void AddAuthParameter(string key, string value)
        {
            var separator = string.IsNullOrEmpty(AuthGetParameters) ? string.Empty : "&";
            AuthGetParameters = string.Format("{0}{1}{2}={3}", AuthGetParameters, separator,
                Uri.EscapeDataString(key ?? string.Empty), Uri.EscapeDataString(value ?? string.Empty));
        }
    }
}
