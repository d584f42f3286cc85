namespace IXRIRIO.Examples
{
    public static class CProgram
    {
        public static int Main(string[] a_args)
        {
            return 0;
        }
    }
}
