using Amazon.SecurityToken.Model;

namespace Assets.Scripts.Cloud.JSON
{
    /// <summary>
    /// The sign-in service's answer to a login (by password or by a saved token). On success it
    /// carries the new token, the temporary credentials and the identity id; on failure the code
    /// the login panel maps to its messages (1 unknown user, 2 wrong password, 3 session expired,
    /// 4 email not verified, 9 no connection).
    /// </summary>
    public class LoginResponse
    {
        public bool success;
        public string username;
        public string token;
        public string identityId;
        public Credentials TemporaryCredentials;
        public int failureCode;
        public string reason;
    }
}
