// Stands in for the LSA authentication package client (the native package the settings
// program sends its infrastructure requests to). This one answers them on this machine:
// a ProvisionTokenRequest goes on to the AuthLite service's socket (127.0.0.1:7455, or the
// "host:port" in AUTHLITE_SERVICE) as the service's own provisioning request, and a
// GetActiveAuthenticationProcessRequest lists this machine's processes (those with a command line).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using Melvator.AuthLite.Protocol;

namespace Melvator.AuthLite.CSALnetClient
{
    public class CsalClient
    {
        public AuthLiteInfrastructureResponse ProcessRequest(AuthLiteInfrastructureRequest request)
        {
            var response = new AuthLiteInfrastructureResponse();
            if (request.ProvisionTokenRequest != null)
            {
                AuthLiteMessage reply = Provision(request.ProvisionTokenRequest);
                if (reply.ProvisionResponseMessage != null)
                    response.ProvisionTokenResponse = new AuthLiteProvisionTokenResponse { Status = reply.ProvisionResponseMessage.Status };
                response.ErrorMessage = reply.ErrorMessage;
            }
            else if (request.GetActiveAuthenticationProcessRequest != null)
            {
                response.GetActiveAuthenticationProcessesResponse = ListProcesses();
            }
            return response;
        }

        private static AuthLiteMessage Provision(AuthLiteProvisionTokenRequest token)
        {
            var message = new AuthLiteMessage();
            message.ProvisionRequestMessage = new AuthLiteProvisionRequest
            {
                AesKey = token.AesKey,
                ChallengeResponseSecret = token.ChallengeResponseSecret,
                Domain = token.Domain,
                Username = token.Username,
                PublicId = token.PublicId,
                SerialNumber = (uint)token.SerialNumber,
                OathSecret = token.OathSecret,
                OathInterval = token.OathInterval,
                OathDrift = token.OathDrift,
                DescriptiveID = token.DescriptiveID
            };
            return Send(message);
        }

        private static AuthLiteMessage Send(AuthLiteMessage message)
        {
            string address = Environment.GetEnvironmentVariable("AUTHLITE_SERVICE") ?? "127.0.0.1:7455";
            int colon = address.LastIndexOf(':');
            var protocol = new AuthLiteProtocol();
            protocol.Initialize();
            try
            {
                using (var client = new TcpClient(address.Substring(0, colon), int.Parse(address.Substring(colon + 1))))
                using (var stream = client.GetStream())
                {
                    var buffer = new MemoryStream();
                    protocol.WriteMessage(buffer, message);
                    var writer = new BinaryWriter(stream);
                    writer.Write((uint)buffer.Length);
                    writer.Write(buffer.ToArray());
                    writer.Flush();
                    var reader = new BinaryReader(stream);
                    uint length = reader.ReadUInt32();
                    return protocol.ReadMessage(new MemoryStream(reader.ReadBytes((int)length)));
                }
            }
            catch (IOException x)
            {
                throw new LsaOperationException("Could not reach the AuthLite service at " + address, x);
            }
            catch (SocketException x)
            {
                throw new LsaOperationException("Could not reach the AuthLite service at " + address, x);
            }
        }

        private static AuthLiteGetActiveAuthenticationProcessesResponse ListProcesses()
        {
            var pairs = new List<AuthLiteAuthenticationProcessPair>();
            foreach (var process in Process.GetProcesses())
            {
                string fileName = "", commandLine = "";
                try
                {
                    commandLine = File.ReadAllText("/proc/" + process.Id + "/cmdline").Replace('\0', ' ').Trim();
                    fileName = commandLine.Split(' ')[0];
                }
                catch (Exception)
                {
                    // The process ended, or its details are not readable.
                }
                if (commandLine == "")
                    continue; // kernel threads, or gone
                pairs.Add(new AuthLiteAuthenticationProcessPair { logonProcess = process.Id.ToString(), fileName = fileName, commandLine = commandLine });
            }
            return new AuthLiteGetActiveAuthenticationProcessesResponse { AuthenticationProcessPairs = pairs };
        }
    }
}
