/*
 * Authorizes a WCF call only when the caller's Windows account SID equals the SID of the account
 * running this process; a missing identity on either side denies the call.
 */
using System.Security.Principal;
using System.ServiceModel;

namespace WeldaNix
{
    internal class CurrentUserOnlyAuthorizationManager : ServiceAuthorizationManager
    {
        protected override bool CheckAccessCore(OperationContext operationContext)
        {
            var serverIdentity = WindowsIdentity.GetCurrent()?.User;
            var clientIdentity = operationContext?.ServiceSecurityContext?.WindowsIdentity?.User;

            if (serverIdentity is null || clientIdentity is null)
            {
                return false;
            }

            return serverIdentity.Equals(clientIdentity);
        }
    }
}
