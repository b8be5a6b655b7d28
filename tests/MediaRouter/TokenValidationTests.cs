/*
 * Tests the signed tokens the role issues for redirecting servers, and the validator that resolves
 * them. Each test issues a token from the test certificate under a role id. It then builds a
 * CustomIssuersSecurityTokenValidator that trusts the issuer name derived from that role id.
 * ResolveIdentity returns success, with the source server in the claims and the destination in the
 * token, or an error text. The last test runs the same check inside a GET_PARAMETER handler on a
 * loopback RTSP controller, which answers with a freshly issued token.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Lantedor.Platform.Security.Authorization;
using Lantedor.Platform.Security.Trust;
using Lantedor.ServiceModel.Publishing;
using Lantedor.VideoSurveillance.DataModel.Claims;
using Xunit;

namespace Tests.MediaRouter
{
    /// <summary>The tokens the role issues to redirecting servers, and how its validator checks a token on GET_PARAMETER and SETUP.</summary>
    public class TokenValidationTests
    {
        private static X509Certificate2 Certificate()
        {
            // Loads the certificate and its key from MediaRouter/Data under the output directory,
            // marked exportable.
            return new X509Certificate2(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MediaRouter", "Data", "router.pfx")), "test", X509KeyStorageFlags.Exportable);
        }

        [Fact]
        public void A_token_the_role_issued_validates_and_names_its_servers_while_forged_or_foreign_ones_are_refused()
        {
            var certificate = Certificate();
            Guid role = Guid.NewGuid(), source = Guid.NewGuid(), destination = Guid.NewGuid();
            DateTime validUntil;
            // The null fourth argument issues a token bound to no proof certificate. validUntil is
            // set by the issuance.
            var token = MediaRedirectorToken.IssueToken(certificate, role, source, null, destination, out validUntil);
            Assert.True(validUntil > DateTime.UtcNow);

            var builder = new SecurityTokenHandlerConfigBuilder();
            // The accepted audience is derived from the destination id, so a token for any other
            // destination fails the audience check.
            builder.AllowedAudiences.Add(MediaRedirectorToken.GetAudienceName(destination));
            var validator = new CustomIssuersSecurityTokenValidator(new TrustManager(), builder, "Test");
            // The trusted issuer name is derived from the role id, so tokens issued under another
            // role id find no trusted issuer.
            validator.SetCustomIssuer(TrustedIssuer.Create(MediaRedirectorToken.GetIssuerName(role), certificate));

            var result = validator.ResolveIdentity(token);
            // On failure, the validator's Error text becomes the assertion message.
            Assert.True(result.Success, result.Error);
            // The source server is read from the claims and the destination from the token itself.
            Assert.Equal(source, MediaRedirectorToken.GetSourceServerFromClaims(result.UserIdentity));
            Assert.Equal(destination, MediaRedirectorToken.GetDestinationServerFromToken(result.UserToken));

            // A changed payload breaks the signature; another role's tokens have no trusted issuer.
            var parts = token.Split('.');
            // The token has three dot-separated parts. The middle part's last two characters
            // become BB, or AA when it does not end in A, so they always differ and the third part
            // no longer matches.
            var forged = parts[0] + "." + parts[1].Substring(0, parts[1].Length - 2) + (parts[1].EndsWith("A") ? "BB" : "AA") + "." + parts[2];
            Assert.False(validator.ResolveIdentity(forged).Success);
            // Same certificate but a different role id, so the error says the issuer is not
            // trusted.
            Assert.Contains("not trusted", validator.ResolveIdentity(MediaRedirectorToken.IssueToken(certificate, Guid.NewGuid(), source, null, destination, out validUntil)).Error);
            // A string that is not a token fails instead of throwing.
            Assert.False(validator.ResolveIdentity("not a token").Success);

            // An audience the validator does not accept is refused unless audiences are not checked.
            var elsewhere = MediaRedirectorToken.IssueToken(certificate, role, source, null, Guid.NewGuid(), out validUntil);
            // elsewhere has the trusted issuer but a destination whose audience was never added.
            Assert.Contains("audience", validator.ResolveIdentity(elsewhere).Error);
            // Turning off ValidateAudience skips that check, so the same token resolves.
            var renewal = new CustomIssuersSecurityTokenValidator(new TrustManager(), new SecurityTokenHandlerConfigBuilder { ValidateAudience = false }, "Renewal");
            renewal.SetCustomIssuer(TrustedIssuer.Create(MediaRedirectorToken.GetIssuerName(role), certificate));
            Assert.True(renewal.ResolveIdentity(elsewhere).Success);
        }

        [Fact]
        public void A_token_bound_to_a_proof_certificate_needs_the_caller_to_hold_it()
        {
            var certificate = Certificate();
            Guid role = Guid.NewGuid(), destination = Guid.NewGuid();
            DateTime validUntil;
            // The signing certificate also serves as the proof certificate here.
            var token = MediaRedirectorToken.IssueToken(certificate, role, Guid.NewGuid(), certificate, destination, out validUntil);
            var validator = new CustomIssuersSecurityTokenValidator(new TrustManager(), new SecurityTokenHandlerConfigBuilder { ValidateAudience = false }, "Test");
            validator.SetCustomIssuer(TrustedIssuer.Create(MediaRedirectorToken.GetIssuerName(role), certificate));
            // The callback receives the token's proof and decides whether the caller holds it.
            // Here IsMatch checks it against the certificate.
            Assert.True(validator.ResolveIdentity(token, proof => Lantedor.Platform.Security.Utilities.SecurityTokenValidator.IsMatch(certificate, proof)).Success);
            // A callback that rejects every proof makes the same valid token fail.
            Assert.False(validator.ResolveIdentity(token, proof => false).Success);
        }
    
        [Fact]
        public void A_get_parameter_carries_the_token_to_validate_and_is_answered_with_a_renewed_one()
        {
            var certificate = Certificate();
            Guid role = Guid.NewGuid(), source = Guid.NewGuid(), destination = Guid.NewGuid();
            DateTime validUntil;
            var token = MediaRedirectorToken.IssueToken(certificate, role, source, null, destination, out validUntil);
            // Audiences are not checked, so any destination id is accepted.
            var validator = new CustomIssuersSecurityTokenValidator(new TrustManager(), new SecurityTokenHandlerConfigBuilder { ValidateAudience = false }, "Renewal");
            validator.SetCustomIssuer(TrustedIssuer.Create(MediaRedirectorToken.GetIssuerName(role), certificate));

            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using (var controller = new Lantedor.StreamManagement.Role.Rtsp.RtspServerController(true, string.Empty))
            {
                controller.GetParameterRequested += (sender, e) =>
                {
                    // As the role renews a redirector's token: the token it checks names both servers.
                    var result = validator.ResolveIdentity(e.SecurityToken);
                    if (!result.Success)
                    {
                        // A failed check is answered with InvalidSecurityToken and the validator's
                        // error text. The test below checks only for a 4xx status.
                        controller.SendErrorResponse(Lantedor.StreamManagement.Common.RouteRequestErrorCode.InvalidSecurityToken, result.Error, e.Context);
                        return;
                    }
                    DateTime renewedUntil;
                    // The renewed token copies the source and destination from the validated one,
                    // so both carry over to the renewal.
                    var renewed = MediaRedirectorToken.IssueToken(certificate, role, MediaRedirectorToken.GetSourceServerFromClaims(result.UserIdentity), null,
                        MediaRedirectorToken.GetDestinationServerFromToken(result.UserToken), out renewedUntil);
                    controller.SendGetParameterResponse(string.Empty, renewed, renewedUntil, e.Context);
                };
                controller.StartListen(port, false);
                // Each call builds a GET_PARAMETER with the token URL-escaped in its header, a
                // 13-character body and random path ids.
                Func<string, string> ask = t =>
                {
                    var request = "GET_PARAMETER rtsp://127.0.0.1:" + port + "/Live/" + Guid.NewGuid().ToString("N") + "/" + Guid.NewGuid().ToString("N") + " RTSP/1.0\r\nCSeq: 9\r\nX-SecurityToken: "
                        + Uri.EscapeDataString(t) + "\r\nContent-Length: 13\r\n\r\nSecurityToken";
                    return RtspRequestTests.Ask(port, request);
                };

                var answer = ask(token);
                Assert.StartsWith("RTSP/1.0 200", answer);
                // Exactly one X-SecurityToken header is expected. Substring(16) skips the header
                // name with its colon, and the value is unescaped before use.
                var renewedHeader = answer.Split(new[] { "\r\n" }, StringSplitOptions.None).Single(l => l.StartsWith("X-SecurityToken:"));
                var renewedToken = Uri.UnescapeDataString(renewedHeader.Substring(16).Trim());
                Assert.True(validator.ResolveIdentity(renewedToken).Success);
                // The destination carries over into the renewed token.
                Assert.Equal(destination, MediaRedirectorToken.GetDestinationServerFromToken(validator.ResolveIdentity(renewedToken).UserToken));

                // A token from an issuer the role does not trust is refused.
                Assert.StartsWith("RTSP/1.0 4", ask(MediaRedirectorToken.IssueToken(certificate, Guid.NewGuid(), source, null, destination, out validUntil)));
                controller.StopListen();
            }
        }
}
}
