using System.Diagnostics;
using System.IO;

// One host at a time: hosts started together can find the X display refusing their connection.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Runs the README's start (the host on a drawing) with script lines and returns what it printed.</summary>
static class Host
{
    public static readonly string Samples = Path.GetFullPath(Path.Combine(System.AppContext.BaseDirectory, "../../../samples"));

    public static string Run(string drawing, params string[] lines)
    {
        var script = Path.GetTempFileName();
        File.WriteAllLines(script, lines);
        var info = new ProcessStartInfo("mono", $"\"{Path.Combine(System.AppContext.BaseDirectory, "CadHost.exe")}\" \"{Path.Combine(Samples, drawing)}\" \"{script}\"")
        { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
        info.EnvironmentVariables["MONO_IOMAP"] = "all";
        using (var process = Process.Start(info))
        {
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return output;
        }
    }
}
