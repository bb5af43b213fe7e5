// Stands in for DRCommDispatcherTiger.DRCommDispatcherTiger_2, the maker's disturbance recorder (DR)
// communication dispatcher of the REF615 IEDs for the PCM frames after 2.0.

using DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces;

namespace DRCommDispatcherTiger
{
    /// <summary>
    /// Disturbance recorder dispatcher for the PCM frames after 2.0.
    /// </summary>
    public class DRCommDispatcherTiger_2 : IPCMDRDispatcher
    {
    }
}
