// Stands in for Crownwood.DotNetMagic.Controls.Status, the tri-state value of the third-party
// DotNetMagic control library that the PCM wizard form uses for its button states.

namespace Crownwood.DotNetMagic.Controls
{
    /// <summary>
    /// State of a wizard button: Default leaves the decision to the wizard page.
    /// </summary>
    public enum Status
    {
        Default,
        Yes,
        No
    }
}
