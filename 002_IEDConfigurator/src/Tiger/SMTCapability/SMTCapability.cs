using DRAVEVIO.PCM.PCMInterfaces.Tools.SMTInterfaces.SMTCapability;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.SMTCapability
{
    /// <summary>
    /// What the signal matrix tool (SMT) may do with REF615 IEDs.
    /// </summary>
    public class SMTCapability : IPCMSMTCapability
    {
    }
}
