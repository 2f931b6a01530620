// Stand-in for Photon Chat's AuthenticationValues: the user id the chat client speaks as.
namespace ExitGames.Client.Photon.Chat
{
    public class AuthenticationValues
    {
        public AuthenticationValues()
        {
        }

        public AuthenticationValues(string userId)
        {
            UserId = userId;
        }

        public string UserId { get; set; }
    }
}
