// Stands in for DRAVEVIO.FI.ConfigurationWizardTiger.ConfigurationWizardTiger, the maker's wizard pages
// of the REF615 IED that the framework's configuration wizard shows.

using DRAVEVIO.PCM.PCMConfigurationWizard;

namespace DRAVEVIO.FI.ConfigurationWizardTiger
{
    /// <summary>
    /// Configuration wizard pages of the REF615 IED.
    /// </summary>
    public class ConfigurationWizardTiger : IPCMConfigurationWizard
    {
    }
}
