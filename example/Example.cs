using System;
using System.Linq;
using SELROTEC.ACSystem.Fxn.Client;

// Does a COM client's part: Example.exe <fxFolder> <args...>
static class Example
{
    static void Main(string[] args)
    {
        IFx2RendoCom com = new Fx2RendoCom();
        Console.WriteLine(com.Execute(args[0], args.Skip(1).ToArray()));
        com.UnloadAppDomain();
    }
}
