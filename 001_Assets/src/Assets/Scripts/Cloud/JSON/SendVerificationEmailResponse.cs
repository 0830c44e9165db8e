namespace Assets.Scripts.Cloud.JSON
{
    /// <summary>
    /// The answer to a request for another verification mail: 1 already verified, 2 too many
    /// mails sent, 3 unable to send.
    /// </summary>
    public class SendVerificationEmailResponse
    {
        public bool sent;
        public int failureCode;
        public string reason;
    }
}
