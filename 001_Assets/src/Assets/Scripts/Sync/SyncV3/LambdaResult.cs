/*
 * Holds a success flag plus response text or a failure message; ToString shows only the one
 * matching succeeded.
 */
namespace Assets.Scripts.Sync.SyncV3
{
    public class LambdaResult
    {
        public bool succeeded { get; set; }

        public string responseObject { get; set; }
        public string FailureMessage { get; set; }

        public override string ToString() {
            return "LambdaResult success? " + succeeded + ": " + (succeeded ? responseObject : FailureMessage);
        }
    }
}
