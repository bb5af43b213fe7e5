using DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.IEDUM
{
    /// <summary>
    /// Type data of the IED user management tool for REF615 IEDs.
    /// </summary>
    public class IEDUMTypeDataBroker : IIEDUMTypeDataBroker
    {
    }
}
