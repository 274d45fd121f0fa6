namespace Rescue.Engine
{
    /// <summary>
    /// IDs of the mall scenario's doors (D) and bombs (B) whose type, state and timer the engine
    /// sets after the map is parsed.
    /// </summary>
    public static class Scenarios
    {
        public const int D2101 = 2101;
        public const int D2102 = 2102;
        public const int D2105 = 2105;
        public const int D2106 = 2106;
        public const int D2107 = 2107;
        public const int D2108 = 2108;
        public const int D2113 = 2113;
        public const int D2114 = 2114;

        public const int B2000 = 2000;
        public const int B2001 = 2001;
        public const int B2002 = 2002;
    }
}
