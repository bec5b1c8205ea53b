// Stand-in for Microsoft.Identity.Client (MSAL): the client-credential token call. The application is checked
// against apps.txt of the stand-in tenant folder (GraphStandIn.Store) instead of the Azure AD sign-in service.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GraphStandIn;

namespace Microsoft.Identity.Client
{
    public class ConfidentialClientApplicationBuilder
    {
        string clientId, clientSecret, tenantId = "common";

        public static ConfidentialClientApplicationBuilder Create(string clientId) =>
            new ConfidentialClientApplicationBuilder { clientId = clientId };

        public ConfidentialClientApplicationBuilder WithClientSecret(string clientSecret)
        {
            if (string.IsNullOrWhiteSpace(clientSecret)) throw new ArgumentNullException(nameof(clientSecret));
            this.clientSecret = clientSecret;
            return this;
        }

        public ConfidentialClientApplicationBuilder WithTenantId(string tenantId)
        {
            if (string.IsNullOrWhiteSpace(tenantId)) throw new ArgumentNullException(nameof(tenantId));
            this.tenantId = tenantId;
            return this;
        }

        public IConfidentialClientApplication Build()
        {
            if (string.IsNullOrWhiteSpace(clientId)) throw new MsalClientException("no_client_id", "No ClientId was specified.");
            return new ConfidentialClientApplication { ClientId = clientId, Secret = clientSecret, Tenant = tenantId };
        }
    }

    public interface IConfidentialClientApplication
    {
        AcquireTokenForClientParameterBuilder AcquireTokenForClient(IEnumerable<string> scopes);
    }

    class ConfidentialClientApplication : IConfidentialClientApplication
    {
        internal string ClientId, Secret, Tenant;

        public AcquireTokenForClientParameterBuilder AcquireTokenForClient(IEnumerable<string> scopes) =>
            new AcquireTokenForClientParameterBuilder { App = this, Scopes = scopes.ToList() };
    }

    public class AcquireTokenForClientParameterBuilder
    {
        internal ConfidentialClientApplication App;
        internal List<string> Scopes;

        /// <summary>
        /// Every call here builds a new token. MSAL first looks in its in-memory application token
        /// cache and returns a token that is still valid, going to the service only when it finds
        /// none.
        /// </summary>
        public Task<AuthenticationResult> ExecuteAsync()
        {
            if (Scopes.Count == 0 || !Scopes.All(s => s.EndsWith("/.default")))
                throw new MsalServiceException("invalid_scope", "AADSTS1002012: The provided value for scope " + string.Join(" ", Scopes) +
                    " is not valid. Client credential flows must have a scope value with /.default suffixed to the resource identifier (application ID URI).");
            if (!Store.Apps().Any(a => Store.Same(a[0], App.Tenant)))
                throw new MsalServiceException("invalid_request", "AADSTS90002: Tenant '" + App.Tenant + "' not found.");
            var app = Store.FindApp(App.Tenant, App.ClientId);
            if (app == null)
                throw new MsalServiceException("unauthorized_client", "AADSTS700016: Application with identifier '" + App.ClientId +
                    "' was not found in the directory '" + App.Tenant + "'.");
            if (App.Secret == null || App.Secret != app[2])
                throw new MsalServiceException("invalid_client", "AADSTS7000215: Invalid client secret provided. Ensure the secret being sent in the request is the client secret value, not the client secret ID, for a secret added to app '" + App.ClientId + "'.");

            // The lifetime here is always 3599 seconds from now. In MSAL, ExpiresOn comes from the
            // service's reply.
            var expires = DateTimeOffset.UtcNow.AddSeconds(3599);
            var payload = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(app[0] + "|" + app[1] + "|" + expires.UtcTicks));
            return Task.FromResult(new AuthenticationResult(payload + "." + Store.Sign(payload, app[2]), expires));
        }
    }

    public class AuthenticationResult
    {
        public AuthenticationResult(string accessToken, DateTimeOffset expiresOn) { AccessToken = accessToken; ExpiresOn = expiresOn; }
        public string AccessToken { get; }
        public DateTimeOffset ExpiresOn { get; }
    }

    public class MsalException : Exception
    {
        public MsalException(string errorCode, string errorMessage) : base(errorMessage) { ErrorCode = errorCode; }
        public string ErrorCode { get; }
    }

    public class MsalServiceException : MsalException
    {
        public MsalServiceException(string errorCode, string errorMessage) : base(errorCode, errorMessage) { }
    }

    public class MsalClientException : MsalException
    {
        public MsalClientException(string errorCode, string errorMessage) : base(errorCode, errorMessage) { }
    }
}
