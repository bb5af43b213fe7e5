using DRAVEVIO.PCM.PCMInterfaces.Connectivity.CDS;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    /// <summary>
    /// Dispatcher of the configuration data server (CDS) for REF615 IEDs.
    /// </summary>
    public class CDSDispatcher : IPCMConfigurationDispatcher
    {
    }
}
