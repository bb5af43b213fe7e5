// Stands in for DRCommDispatcherTiger.DRCommDispatcherTiger, the maker's disturbance recorder (DR)
// communication dispatcher of the REF615 IEDs for PCM frame 2.0.

using DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces;

namespace DRCommDispatcherTiger
{
    /// <summary>
    /// Disturbance recorder dispatcher for PCM frame 2.0.
    /// </summary>
    public class DRCommDispatcherTiger : IPCMDRDispatcher
    {
    }
}
