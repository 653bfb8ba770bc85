// Stand-in for FxnAccs.exe and FxnMkKmkCsv.exe, the maker's programs that Fx2RendoCom runs.
// It appends one line to runs.log in its domain's base folder: the domain's name, the exe's
// name, the domain's configuration file and the args; and returns how many times it has run
// in that domain.
using System;
using System.IO;

static class FxnStandIn
{
    static int _runs = 0;

    static int Main(string[] args)
    {
        AppDomain domain = AppDomain.CurrentDomain;
        File.AppendAllText(Path.Combine(domain.BaseDirectory, "runs.log"),
            domain.FriendlyName + " " + typeof(FxnStandIn).Assembly.GetName().Name + ".exe " + domain.SetupInformation.ConfigurationFile + " " + string.Join(" ", args) + Environment.NewLine);
        return ++_runs;
    }
}
