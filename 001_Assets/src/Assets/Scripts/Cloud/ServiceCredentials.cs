using Amazon.SecurityToken.Model;

namespace Assets.Scripts.Cloud
{
    /// <summary>
    /// What a signed-in profile hands the cloud calls: who it is and its session.
    /// </summary>
    public class ServiceCredentials
    {
        public string UserName;
        public string IdentityId;
        public string Token;
        public Credentials TemporaryCredentials;
    }
}
