using System;

namespace Tool
{
    internal class Program
    {
        internal static int Main(string[] args)
        {
            Console.WriteLine("Tool <save folder> <page url> [<page url> ...] [-m <ProcessType>] [-c]");
            return 1;
        }
    }
}
