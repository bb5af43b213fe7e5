namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger
{
    /// <summary>
    /// Value types of the REF615 IED properties shown in the property grid.
    /// </summary>
    public static class PropertyDescriptorsTiger
    {
        /// <summary>
        /// Types of the REF615 IED (property IEDType; an SCL IED type must be one of these names).
        /// </summary>
        public enum TigerType
        {
            VER_A1,
            TEF
        }

        /// <summary>
        /// Revisions of the REF615 IED (property RevisionTiger).
        /// </summary>
        public enum TigerRevision
        {
            None,
            VERSION_20
        }
    }
}
