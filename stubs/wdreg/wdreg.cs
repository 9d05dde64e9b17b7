//**********************************************************************
// STAND-IN for WinDriver's driver installer wdreg.exe, which can't be *
// had here. The installer runs it as                                  *
//   wdreg -inf "<TargetDir>Redist\windrvr6.inf" install               *
// It installs nothing: it checks that the INF file exists, prints     *
// what it would install and exits 0, else prints why not and exits 1. *
//**********************************************************************
using System;
using System.IO;

namespace wdreg
{
    static class Program
    {
        static int Main(string[] args)
        {
            int inf = Array.IndexOf(args, "-inf") + 1;

            if (inf == 0 || inf >= args.Length || Array.IndexOf(args, "install") < 0)
            {
                Console.WriteLine("wdreg: usage: wdreg -inf <file.inf> install");
                return 1;
            }
            try
            {
                File.ReadAllText(args[inf]);  // opening maps a Windows path under MONO_IOMAP, File.Exists doesn't
            }
            catch (IOException)
            {
                Console.WriteLine("wdreg: INF file not found: " + args[inf]);
                return 1;
            }

            Console.WriteLine("wdreg: installing " + args[inf]);
            return 0;
        }
    }
}
