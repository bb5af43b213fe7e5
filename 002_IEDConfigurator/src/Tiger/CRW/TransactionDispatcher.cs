using DRAVEVIO.PCM.PCMInterfaces.Tools.CRW;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CRW
{
    /// <summary>
    /// Dispatcher of the configuration read/write (CRW) transactions of REF615 IEDs.
    /// </summary>
    public class TransactionDispatcher : ITransactionDispatcher
    {
    }
}
