// Stands in for DRAVEVIO.FI.SignalMonitoringDispatcher.SignalMonitoringDispatcherTiger, the maker's
// signal monitoring dispatcher of the REF615 IEDs (a component of its own, outside the object type).

using DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces;

namespace DRAVEVIO.FI.SignalMonitoringDispatcher
{
    /// <summary>
    /// Dispatcher the signal monitoring tool gets from the REF615 object type.
    /// </summary>
    public class SignalMonitoringDispatcherTiger : IPCMSignalMonitoringDispatcher
    {
    }
}
