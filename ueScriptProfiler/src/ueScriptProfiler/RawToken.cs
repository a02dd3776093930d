namespace ueScriptProfiler
{
    /** Token that is produced from the raw data */
    public class RawToken
    {
        private uint Value;

        /**
         * Constructor
         * InValue - Raw value, used to determine the token type
         */
        public RawToken(uint InValue)
        {
            Value = InValue;
        }

        /** Return true if the token is an end marker */
        public bool IsEndMarker()
        {
            // Zero is the end marker; it also has low bits 00, so IsFunction excludes it
            // explicitly.
            return Value == 0;
        }

        /** Return true if the token is a frame end marker */
        public bool IsFrameEndMarker()
        {
            // The low two bits select the token type: 11 frame end, 01 cycle count, 00 function
            // pointer (nonzero). Pattern 10 matches none of these checks.
            return (Value & 0x3) == 0x3;
        }

        /** Return true if the token is a function pointer */
        public bool IsFunction()
        {
            return (Value != 0) && ((Value & 0x3) == 0);
        }

        /** Return true if the token is a cycle count */
        public bool IsCycleCount()
        {
            return (Value & 0x3) == 0x1;
        }

        /** Return the raw value */
        public uint GetValue()
        {
            return Value;
        }
    }
}
