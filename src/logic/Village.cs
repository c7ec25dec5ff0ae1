namespace logic
{
    // The village platform. The hero cannot walk past its two ends (unit positions).
    public class Village : Platform
    {
        public static readonly int LeftMargin = 1;
        public static readonly int RightMargin = 15;
    }
}
