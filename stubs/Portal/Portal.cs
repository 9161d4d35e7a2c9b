// Replacement for the portal's API server, which can't be had here: the password grant at POST /token
// and the unread counts at GET /api/notifications/summary, for the accounts in accounts.json.
// Run: dotnet run --project stubs/Portal -- --urls http://127.0.0.1:5080
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

public record Account(string username, string password, string newNotificationsCount, string newMessagesCount,
    bool mobileLogInNotAllowed, bool twoFactorMissing);

public record LoginItem(string grant_type, string scope, string username, string password);

public static class Portal
{
    public static WebApplication Build(params string[] args)
    {
        WebApplication app = WebApplication.CreateBuilder(args).Build();
        Account[] accounts = JsonSerializer.Deserialize<Account[]>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "accounts.json")));
        var tokens = new ConcurrentDictionary<string, Account>();

        app.MapPost("/token", (LoginItem login) =>
        {
            Account account = accounts.FirstOrDefault(a => a.username == login.username && a.password == login.password);
            string error = login.grant_type != "password" ? "unsupported_grant_type"
                : account == null ? "invalid_grant"
                : account.mobileLogInNotAllowed ? "MobileLogInNotAllowed"
                : account.twoFactorMissing ? "2FAViewRequired" : null;
            if (error != null)
            {
                return Results.BadRequest(new { error, error_description = error == "invalid_grant" ? "The user name or password is incorrect." : error });
            }
            string token = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(16));
            tokens[token] = account;
            return Results.Ok(new { access_token = token, token_type = "bearer" });
        });

        app.MapGet("/api/notifications/summary", (HttpRequest request) =>
            tokens.TryGetValue(request.Headers.Authorization.ToString().Replace("Bearer ", ""), out Account account)
                ? Results.Ok(new { account.newNotificationsCount, account.newMessagesCount })
                : Results.Unauthorized());
        return app;
    }

    public static void Main(string[] args) => Build(args).Run();
}
