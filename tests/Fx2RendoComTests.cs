/*
 * Checks through Fx2RendoCom which program runs for each kind of request, and in which application
 * domain, by reading the line each run appends to runs.log. The number Execute returns counts runs
 * within one domain, so 1 shows a fresh domain and a rising count shows reuse.
 */
using System;
using System.IO;
using System.Linq;
using SELROTEC.ACSystem.Fxn.Client;
using Xunit;

// The domains are static and shared by every instance, so no test here depends on the order of the others.
public class Fx2RendoComTests
{
    // The test's output folder holds FxnAccs.exe and FxnMkKmkCsv.exe, the stand-ins in stubs/.
    static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
    readonly IFx2RendoCom _com = new Fx2RendoCom();

    static string[] Args(string kind)
    {
        // The quoted last arg shows whether quotes get stripped.
        return new[] { kind, "plugin", "xfdl", "\"app.csv\"" };
    }

    static string LastRun()
    {
        // Each run appends one line, so the last line is the run just made.
        return File.ReadAllLines(Path.Combine(Folder, "runs.log")).Last();
    }

    [Fact]
    public void AccsStripsQuotesAndReusesItsDomain()
    {
        // Unloading first makes the accounting count start at 1.
        _com.UnloadAppDomain();
        string[] args = Args("accs");
        Assert.Equal(1, _com.Execute(Folder + "\\", args));
        // Quotes are removed in the caller's own array.
        Assert.Equal("app.csv", args[3]);
        string run = LastRun();
        Assert.StartsWith("Fx2AccsDomain FxnAccs.exe ", run);
        Assert.Contains("FxnAccs.exe.config", run);
        Assert.EndsWith(" accs plugin xfdl app.csv", run);
        // Upper-case still selects accounting; 2 shows domain reuse.
        Assert.Equal(2, _com.Execute(Folder, Args("ACCS")));
    }

    [Fact]
    public void OtherKindRunsTheCsvGeneratorWithArgsAsGiven()
    {
        _com.Execute(Folder, Args("ANS"));
        string run = LastRun();
        Assert.StartsWith("Fx2MkKmkCsvRendoDomain FxnMkKmkCsv.exe ", run);
        Assert.Contains("FxnMkKmkCsv.exe.config", run);
        Assert.EndsWith(" ANS plugin xfdl \"app.csv\"", run);
    }

    [Fact]
    public void UnloadAppDomainRebuildsOnlyTheAccountingDomain()
    {
        // Other tests may already have run this domain, so its count is read rather than assumed.
        int csvRuns = _com.Execute(Folder, Args("ANS"));
        _com.Execute(Folder, Args("ACCS"));
        _com.UnloadAppDomain();
        // Accounting restarts at 1 while the csv count keeps rising.
        Assert.Equal(1, _com.Execute(Folder, Args("ACCS")));
        Assert.Equal(csvRuns + 1, _com.Execute(Folder, Args("ANS")));
    }
}
