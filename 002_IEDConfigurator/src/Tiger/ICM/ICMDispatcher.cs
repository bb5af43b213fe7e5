using DRAVEVIO.PCM.Tools.ICMInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ICM
{
    /// <summary>
    /// Configuration migration of REF615 IEDs between versions.
    /// </summary>
    public class ICMDispatcher : IIEDConfigurationMigration
    {
    }
}
