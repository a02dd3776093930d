using System.Windows.Forms;

namespace ueScriptProfiler
{
    /** Payload attached to a node */
    public class NodePayload
    {
        public uint FunctionPointer;
        /// <summary>
        /// Kept as double so sums over many calls do not overflow an integer.
        /// </summary>
        public double Cycles;
        public double MaxCycles;
        public int Calls;

        /**
         * Constructor
         * InNode - Parent node
         * InFunctionPointer - OS specific pointer to the function information
         */
        public NodePayload(TreeNode InNode, uint InFunctionPointer)
        {
            FunctionPointer = InFunctionPointer;
            Cycles = 0;
            MaxCycles = 0;
            Calls = 0;
        }
    }
}
