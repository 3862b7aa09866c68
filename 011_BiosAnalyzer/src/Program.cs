namespace BiosAnalyzer
{
    static class Program
    {
        /// <summary>
        /// The class does all of its work in its constructor and never shows its window.
        /// </summary>
        [System.STAThread]
        static void Main()
        {
            new BiosAnalyzer();
        }
    }
}
