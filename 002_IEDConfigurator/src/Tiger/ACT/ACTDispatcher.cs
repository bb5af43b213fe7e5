using DRAVEVIO.PCM.Tools.ACTInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ACT
{
    /// <summary>
    /// Dispatcher of the application configuration tool (ACT) for REF615 IEDs.
    /// </summary>
    public class ACTDispatcher : IPCMACTDispatcher
    {
    }
}
