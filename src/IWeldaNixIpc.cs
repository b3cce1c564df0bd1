using System.ServiceModel;

namespace WeldaNix
{
    /// <summary>
    /// Commands that a second launch forwards to the running copy over the per-session pipe.
    /// </summary>
    [ServiceContract]
    public interface IWeldaNixIpc
    {
        [OperationContract]
        void StartNewInstance();

        [OperationContract]
        void ShowStatusView();
    }
}
