/*
 * Builds a named-pipe address from user name and session id, giving each user session its own
 * endpoint.
 */
using System;
using System.Diagnostics;

namespace WeldaNix
{
    public class IpcEndpointProvider
    {
        public string GetIpcEndpoint()
        {
            var processSessionId = Process.GetCurrentProcess().SessionId;
            return $"net.pipe://localhost/WeldaNix_{Environment.UserName}_{processSessionId}";
        }
    }
}
