namespace misc
{
    /// <summary>
    /// The random generator shared by code that needs no reproducible sequence.
    /// </summary>
    public static class G
    {
        public static System.Random random = new System.Random();
    }
}
