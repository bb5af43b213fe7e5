using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.CMTInterfaces;

namespace DRAVEVIO.PCM.ObjectTypes.FI.Tiger.CMT
{
    /// <summary>
    /// Dispatcher of the communication management tool (CMT) for REF615 IEDs.
    /// </summary>
    public class CMTDispatcher : ICMTDispatcher
    {
        private readonly IPCMKernel kernel;

        /// <summary>
        /// Creates the dispatcher.
        /// </summary>
        /// <param name="kernel">PCM kernel the object type was initialized with</param>
        public CMTDispatcher(IPCMKernel kernel)
        {
            this.kernel = kernel;
        }

        /// <summary>PCM kernel the dispatcher works with.</summary>
        public IPCMKernel Kernel
        {
            get { return kernel; }
        }
    }
}
