using DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CMT
{
    /// <summary>
    /// Type data of the communication management tool (CMT) for REF615 IEDs.
    /// </summary>
    public class CMTTypeDataBroker : ICMTTypeDataBroker
    {
    }
}
