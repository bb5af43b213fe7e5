using System.Drawing;
using DRAVEVIO.PCM.PCMInterfaces.CDSInterfaces.TypeData;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CDS
{
    /// <summary>
    /// Description of the IED type: its picture (<c>&lt;IEDType bitmap="REF615.png" /&gt;</c>).
    /// </summary>
    public class IEDTypeDescriptor : IIEDTypeDescriptor
    {
        private readonly Bitmap iedBitmap;

        /// <summary>
        /// Creates the descriptor.
        /// </summary>
        /// <param name="iedBitmap">Picture of the IED, may be null</param>
        public IEDTypeDescriptor(Bitmap iedBitmap)
        {
            this.iedBitmap = iedBitmap;
        }

        /// <summary>Picture of the IED, null when none.</summary>
        public Bitmap IedBitmap
        {
            get { return iedBitmap; }
        }
    }
}
