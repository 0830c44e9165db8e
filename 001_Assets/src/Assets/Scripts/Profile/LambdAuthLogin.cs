using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Assets.Scripts.Cloud;
using Assets.Scripts.Cloud.JSON;
using Newtonsoft.Json;
using Credentials = Amazon.SecurityToken.Model.Credentials;

namespace Assets.Scripts.Profile
{
    /// <summary>
    /// The client of the cloud's sign-in service (at the address CloudService.ServerAddress
    /// names). Register, recover and send-verification hand their callbacks the server's JSON
    /// text; login hands over the new token, temporary credentials and identity id, or the
    /// LoginResponse that says why it failed. A login by saved token (no password) refreshes the
    /// session and also raises OnSessionRefreshSucceeded, or OnSessionRefreshFailed when the
    /// server no longer accepts the token. All callbacks run on the main thread.
    /// </summary>
    public class LambdAuthLogin
    {
        public const int LOGIN_SESSION_EXPIRED_ERROR_CODE = 3;
        public const int LOGIN_NO_CONNECTION_ERROR_CODE = 9;

        public static Action<LoginResponse> OnSessionRefreshSucceeded;
        public static Action<LoginResponse> OnSessionRefreshFailed;
        /// <summary>
        /// Raised when an online login gets no answer within the time given to
        /// StartLoginTimeoutTimer.
        /// </summary>
        public static Action<LoginResponse> LoginOnlineTimeoutCallback;

        /// <summary>
        /// The running timeout; a login answer that arrives after it fired is dropped.
        /// </summary>
        private LoginTimeout _loginTimeout;

        private class LoginTimeout
        {
            public CancellationTokenSource Cancellation = new CancellationTokenSource();
            public bool Fired;
        }

        public void InvokeLogin(string user, string password, string token, string deviceId,
            Action<string, Credentials, string> onSuccess, Action<LoginResponse> onFailure)
        {
            var timeout = _loginTimeout;
            var refresh = password == null && token != null;
            Post("/auth/login", new { Username = user, Password = password, Token = token, DeviceId = deviceId }, responseString =>
            {
                if (timeout != null && timeout.Fired)
                {
                    return;
                }
                LoginResponse response;
                try
                {
                    response = JsonConvert.DeserializeObject<LoginResponse>(responseString);
                }
                catch (JsonException exception)
                {
                    response = new LoginResponse { username = user, failureCode = 0, reason = exception.Message };
                }
                if (response == null || !response.success)
                {
                    response = response ?? new LoginResponse { username = user, reason = responseString };
                    onFailure(response);
                    if (refresh && response.failureCode == LOGIN_SESSION_EXPIRED_ERROR_CODE)
                    {
                        OnSessionRefreshFailed?.Invoke(response);
                    }
                    return;
                }
                CloudService.RememberSession(new ServiceCredentials
                {
                    UserName = response.username,
                    IdentityId = response.identityId,
                    Token = response.token,
                    TemporaryCredentials = response.TemporaryCredentials
                });
                onSuccess(response.token, response.TemporaryCredentials, response.identityId);
                if (refresh)
                {
                    OnSessionRefreshSucceeded?.Invoke(response);
                }
            }, failure =>
            {
                if (timeout != null && timeout.Fired)
                {
                    return;
                }
                onFailure(new LoginResponse { username = user, failureCode = LOGIN_NO_CONNECTION_ERROR_CODE, reason = failure });
            });
        }

        public void InvokeRegister(string email, string password, Action<string> onSuccess, Action<string> onFailure)
        {
            Post("/auth/register", new { Email = email, Password = password }, onSuccess, onFailure);
        }

        public void InvokeRecover(string email, Action<string> onSuccess, Action<string> onFailure)
        {
            Post("/auth/recover", new { Email = email }, onSuccess, onFailure);
        }

        public void InvokeSendVerification(string email, Action<string> onSuccess, Action<string> onFailure)
        {
            Post("/auth/sendverification", new { Email = email }, onSuccess, onFailure);
        }

        /// <summary>
        /// Starts the timeout of one online login: unless cancelled within the time, onTimeout and
        /// LoginOnlineTimeoutCallback get a no-connection LoginResponse and the login's own answer
        /// is dropped.
        /// </summary>
        public void StartLoginTimeoutTimer(string username, double seconds, Action<LoginResponse> onTimeout)
        {
            CancelLoginTimeoutTimer();
            var timeout = new LoginTimeout();
            _loginTimeout = timeout;
            Task.Delay(TimeSpan.FromSeconds(seconds), timeout.Cancellation.Token).ContinueWith(task =>
            {
                if (task.IsCanceled)
                {
                    return;
                }
                CloudService.OnMainThread(() =>
                {
                    if (timeout.Cancellation.IsCancellationRequested)
                    {
                        return;
                    }
                    timeout.Fired = true;
                    var response = new LoginResponse { username = username, failureCode = LOGIN_NO_CONNECTION_ERROR_CODE, reason = "Login timed out" };
                    onTimeout(response);
                    LoginOnlineTimeoutCallback?.Invoke(response);
                });
            });
        }

        public void CancelLoginTimeoutTimer()
        {
            _loginTimeout?.Cancellation.Cancel();
        }

        /// <summary>
        /// Posts to the sign-in service; onSuccess gets the answer's JSON text, onFailure the
        /// reason the server could not be reached or refused the request.
        /// </summary>
        private static async void Post(string path, object body, Action<string> onSuccess, Action<string> onFailure)
        {
            var reply = await CloudService.Send(HttpMethod.Post, path, body, null).ConfigureAwait(false);
            CloudService.OnMainThread(() =>
            {
                if (reply.ErrorCode > 0)
                {
                    onFailure(reply.FailureMessage);
                }
                else
                {
                    onSuccess(reply.Body.ToString(Formatting.None));
                }
            });
        }
    }
}
