namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    /// <summary>
    /// CDS type data of a REF615 IED for PCM frame 2.4 and later (same type data file).
    /// </summary>
    public class CDSTypeDataDispatcher_v3 : CDSTypeDataDispatcher
    {
    }
}
