/*
 * Drives the exception logger's XLogPath, XLog and XLogConsole commands inside the test process,
 * without the host program. Run queues the prompt answers for HostIO, collects everything printed
 * into a list, and opens a drawing when none is active. Each test then checks the logger's static
 * state or the collected text.
 */
using System.Collections.Generic;
using System.IO;
using AcMgdLib.Diagnostics;
using Autodesk.AutoCAD.ApplicationServices;
using Xunit;
using CoreApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

public class ExceptionLoggerTests
{
    static List<string> Run(params string[] answers)
    {
        var queue = new Queue<string>(answers);
        var output = new List<string>();
        // Once the queued answers run out, a prompt gets null, which the host treats as a cancel.
        HostIO.Input = p => queue.Count > 0 ? queue.Dequeue() : null;
        HostIO.Output = output.Add;
        // Opening an empty name gives a new, unnamed drawing, so the commands have an active
        // document.
        if (CoreApp.DocumentManager.MdiActiveDocument == null) CoreApp.DocumentManager.Open("");
        return output;
    }

    [Fact]
    public void XLogPathSetsTheLogFileAndXLogTogglesLogging()
    {
        var path = Path.Combine(Path.GetTempPath(), "xlogtest", "my.log");
        Run(path);
        ExceptionLoggerCommands.XLogPath();
        Assert.Equal(path, ExceptionLogger.LogFile);

        var before = ExceptionLogger.Enabled;
        ExceptionLoggerCommands.XLog();
        Assert.NotEqual(before, ExceptionLogger.Enabled);
        ExceptionLoggerCommands.XLog();
        Assert.Equal(before, ExceptionLogger.Enabled);
    }

    [Fact]
    public void XLogConsoleEchoesOnlyWhileOn()
    {
        // Gives the test thread a synchronization context, as the host program does before it runs
        // commands.
        System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Threading.SynchronizationContext());
        var output = Run();
        // Earlier tests may leave console output on, so it is switched off first; the next call
        // then always turns it on.
        if (ExceptionLogger.ConsoleOutput) ExceptionLoggerCommands.XLogConsole();
        ExceptionLoggerCommands.XLogConsole();
        Assert.Contains(output, s => s.Contains("Exception console output enabled"));
        output.Clear();
        ExceptionLoggerCommands.XLogConsole();
        Assert.Empty(output);
    }
}
