using System;

namespace ueScriptProfiler
{
    /** Function information list item, used to sum cycles over all calles */
    public class FunctionInfo
    {
        public String Name;
        /// <summary>
        /// Inclusive cycles count time in callees too; exclusive cycles leave callee time out.
        /// </summary>
        public double InclCycles;
        public double ExclCycles;
        public int Calls;

        /** Constructor
         * InFunctionName - Function name
         */
        public FunctionInfo(String InFunctionName)
        {
            Name = InFunctionName;
            InclCycles = 0;
            ExclCycles = 0;
            Calls = 0;
        }
    }
}
