using DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.IEDUM
{
    /// <summary>
    /// Dispatcher of the IED user management tool for REF615 IEDs.
    /// </summary>
    public class IEDUMDispatcher : IIEDUMDispatcher
    {
    }
}
