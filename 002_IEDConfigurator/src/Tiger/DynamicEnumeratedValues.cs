using System;
using DRAVEVIO.PCM.Data;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger
{
    /// <summary>
    /// Attribute to mark attributes that deliver dynamic enumerated values for the attribute.
    /// </summary>
    public class DynamicEnumeratedValuesAttribute : Attribute
    {
        /// <summary>
        /// A delegate type is not a valid attribute argument, so this can be built with new but not
        /// applied as [DynamicEnumeratedValues(...)].
        /// </summary>
        private GetDynamicEnumListContentsDelegate getter;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="getter">The enumlist string provider.</param>
        public DynamicEnumeratedValuesAttribute(GetDynamicEnumListContentsDelegate getter)
        {
            this.getter = getter;
        }

        /// <summary>
        /// Return enumerated strings.
        /// </summary>
        /// <param name="dso">The file content.</param>
        /// <returns>string[] eunm values.</returns>
        public string[] GetValues(IDataStructureObject dso)
        {
            // Calls the provider anew on each request, and a null getter throws here.
            return this.getter(dso);
        }
    }
}
