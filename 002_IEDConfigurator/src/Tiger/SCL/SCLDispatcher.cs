using DRAVEVIO.PCM.PCMInterfaces.Connectivity;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SCL
{
    /// <summary>
    /// Dispatcher of the SCL tools for REF615 IEDs.
    /// </summary>
    public class SCLDispatcher : ISCLDispatcher
    {
    }
}
