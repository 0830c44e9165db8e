using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace TordefenCloud
{
    /// <summary>
    /// The sign-in service: register, verification mail and link, login by password or by a saved
    /// token (the session refresh), password recovery and reset. Failure codes are the ones the
    /// app's screens map to their messages.
    /// </summary>
    public static class SignIn
    {
        public record RegisterRequest(string Email, string Password);
        public record EmailRequest(string Email);
        public record LoginRequest(string Username, string Password, string Token, string DeviceId);
        public record ResetRequest(string Email, string Code, string Password);

        // Register: 1 the user exists already.
        private const int USER_ALREADY_CREATED = 1;
        // Send verification: 1 already verified, 2 too many mails, 3 no such user.
        private const int ALREADY_VERIFIED = 1;
        private const int THROTTLED = 2;
        private const int UNABLE_TO_SEND = 3;
        private const int MAX_VERIFICATION_MAILS = 5;
        // Login: 1 unknown user, 2 wrong password, 3 token no longer valid, 4 email not verified.
        private const int USER_NOT_FOUND = 1;
        private const int INCORRECT_PASSWORD = 2;
        private const int TOKEN_INVALID = 3;
        private const int EMAIL_NOT_VERIFIED = 4;

        public static void Map(WebApplication app, CloudStore store)
        {
            app.MapPost("/auth/register", (RegisterRequest request, HttpContext context) =>
            {
                lock (store.Lock)
                {
                    if (store.Find(request.Email) != null)
                    {
                        return Results.Json(new { created = false, failureCode = USER_ALREADY_CREATED, reason = "User already exists" });
                    }
                    var email = request.Email.ToLowerInvariant();
                    var user = new CloudUser
                    {
                        Email = email,
                        PasswordHash = CloudStore.Hash(email, request.Password),
                        IdentityId = "local:" + Guid.NewGuid().ToString("D"),
                        VerificationCode = CloudStore.NewCode(8)
                    };
                    store.Users[email] = user;
                    MailVerification(context, user);
                    store.Save();
                    return Results.Json(new { created = true, failureCode = 0, reason = (string)null });
                }
            });

            app.MapPost("/auth/sendverification", (EmailRequest request, HttpContext context) =>
            {
                lock (store.Lock)
                {
                    var user = store.Find(request.Email);
                    if (user == null)
                    {
                        return Results.Json(new { sent = false, failureCode = UNABLE_TO_SEND, reason = "No such user" });
                    }
                    if (user.Verified)
                    {
                        return Results.Json(new { sent = false, failureCode = ALREADY_VERIFIED, reason = "Already verified" });
                    }
                    if (user.VerificationMailsSent >= MAX_VERIFICATION_MAILS)
                    {
                        return Results.Json(new { sent = false, failureCode = THROTTLED, reason = "Too many verification mails" });
                    }
                    MailVerification(context, user);
                    store.Save();
                    return Results.Json(new { sent = true, failureCode = 0, reason = (string)null });
                }
            });

            app.MapGet("/auth/verify", (string email, string code) =>
            {
                lock (store.Lock)
                {
                    var user = store.Find(email);
                    if (user == null || user.VerificationCode != code)
                    {
                        return Results.BadRequest("This verification link is not valid.");
                    }
                    user.Verified = true;
                    store.Save();
                    return Results.Text("Your email is verified. You can sign in now.");
                }
            });

            app.MapPost("/auth/login", (LoginRequest request) =>
            {
                lock (store.Lock)
                {
                    var user = store.Find(request.Username);
                    if (user == null)
                    {
                        return LoginFailure(USER_NOT_FOUND, "User not found");
                    }
                    if (request.Password != null)
                    {
                        if (user.PasswordHash != CloudStore.Hash(user.Email, request.Password))
                        {
                            return LoginFailure(INCORRECT_PASSWORD, "Incorrect password");
                        }
                    }
                    else if (request.Token == null || !user.Tokens.Contains(request.Token))
                    {
                        return LoginFailure(TOKEN_INVALID, "Session expired");
                    }
                    if (!user.Verified)
                    {
                        return LoginFailure(EMAIL_NOT_VERIFIED, "Email not verified");
                    }

                    // A token login hands out a fresh token in place of the one it used.
                    if (request.Token != null)
                    {
                        user.Tokens.Remove(request.Token);
                    }
                    var token = CloudStore.NewCode(24);
                    user.Tokens.Add(token);
                    store.Save();
                    return Results.Json(new
                    {
                        success = true,
                        username = user.Email,
                        token,
                        identityId = user.IdentityId,
                        TemporaryCredentials = new
                        {
                            AccessKeyId = "LOCAL" + CloudStore.NewCode(8).ToUpperInvariant(),
                            SecretAccessKey = CloudStore.NewCode(20),
                            SessionToken = token,
                            Expiration = DateTime.UtcNow.AddHours(1)
                        },
                        failureCode = 0,
                        reason = (string)null
                    });
                }
            });

            app.MapPost("/auth/recover", (EmailRequest request) =>
            {
                lock (store.Lock)
                {
                    var user = store.Find(request.Email);
                    if (user == null)
                    {
                        return Results.Json(new { sent = false });
                    }
                    user.ResetCode = CloudStore.NewCode(4);
                    store.Save();
                    // No recovery mail is sent in this stub: the reset code that /auth/reset
                    // checks is only written to the console.
                    Console.WriteLine($"password reset mail to {user.Email}: code {user.ResetCode}");
                    return Results.Json(new { sent = true });
                }
            });

            // The reset page of the recovery mail: a new password ends every session of the user.
            app.MapPost("/auth/reset", (ResetRequest request) =>
            {
                lock (store.Lock)
                {
                    var user = store.Find(request.Email);
                    if (user == null || user.ResetCode == null || user.ResetCode != request.Code)
                    {
                        return Results.BadRequest("This reset code is not valid.");
                    }
                    user.PasswordHash = CloudStore.Hash(user.Email, request.Password);
                    user.ResetCode = null;
                    user.Tokens.Clear();
                    store.Save();
                    return Results.Text("Your password is changed.");
                }
            });
        }

        private static IResult LoginFailure(int code, string reason)
        {
            return Results.Json(new { success = false, failureCode = code, reason });
        }

        private static void MailVerification(HttpContext context, CloudUser user)
        {
            user.VerificationMailsSent++;
            var link = $"http://{context.Request.Host}/auth/verify?email={Uri.EscapeDataString(user.Email)}&code={user.VerificationCode}";
            // No mail is sent in this stub: the verification link, built from the host of the
            // incoming request, is only written to the console, though the count checked against
            // MAX_VERIFICATION_MAILS still goes up.
            Console.WriteLine($"verification mail to {user.Email}: {link}");
        }
    }
}
