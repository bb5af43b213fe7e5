using DRAVEVIO.PCM.Tools.LCT;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger
{
    /// <summary>
    /// Dispatcher of the LHMI configuration tool (LCT) for REF615 IEDs.
    /// </summary>
    public class LCTDispatcher : ILCTDispatcher
    {
    }
}
