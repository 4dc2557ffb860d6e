// Stand-in host console: dotnet run --project stubs/PhoneHost -- [--root DIR] [ADDRESS], then one command a line.
using System;

namespace PhoneHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string strRoot = null;
            string strAddress = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--root" && i + 1 < args.Length)
                {
                    strRoot = args[++i];
                }
                else
                {
                    strAddress = args[i];
                }
            }
            PhoneDriver driver = new PhoneDriver(strRoot, strAddress);
            Console.WriteLine(driver.Screen());
            string strLine;
            while ((strLine = Console.ReadLine()) != null && strLine.Trim() != "quit")
            {
                Console.WriteLine("> " + strLine);
                Console.WriteLine(driver.Execute(strLine));
            }
            return 0;
        }
    }
}
