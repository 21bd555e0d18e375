/*
 * AutoCAD commands that drive ExceptionLogger: XLOG toggles logging, XLOGCONSOLE toggles
 * command-line echo, XLOGPATH picks a new log file, and TESTXLOG provokes a caught exception to
 * produce an entry. All their feedback goes through ExceptionLogger.Write, so it shows only while
 * console output is on.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using System;
using System.IO;

namespace AcMgdLib.Diagnostics;

public static class ExceptionLoggerCommands
{
    [CommandMethod("XLOG")]//Start enabling/disabling logging
    public static void XLog()
    {
        var value = !ExceptionLogger.Enabled;
        ExceptionLogger.Enabled = value;
        ExceptionLogger.Write(FormatEnabled(value, "Exception logging"));
        if (ExceptionLogger.Enabled)
        {
            ExceptionLogger.Write("Logging exceptions to " + ExceptionLogger.LogFile);
        }
    }

    [CommandMethod("XLOGCONSOLE")]//Start enabling/disabling console output
    public static void XLogConsole()
    {
        // Turning echo off prints nothing, since Write checks the new value and finds it false.
        var value = !ExceptionLogger.ConsoleOutput;
        ExceptionLogger.ConsoleOutput = value;

        ExceptionLogger.Write(FormatEnabled(value, "Exception console output"));
    }

    [CommandMethod("XLOGPATH")]
    public static void XLogPath()
    {
        ExceptionLogger.Write("Current log file: " + ExceptionLogger.LogFile);

        var ed = Application.DocumentManager.MdiActiveDocument.Editor;
        var pso = new Autodesk.AutoCAD.EditorInput.PromptSaveFileOptions("Log file");
        pso.Filter = "Log files|*.log";
        pso.FilterIndex = 0;
        var initPath = ExceptionLogger.LogFile;
        pso.InitialFileName = Path.GetFileName(initPath);
        pso.InitialDirectory = Path.GetDirectoryName(initPath);
        var psr = ed.GetFileNameForSave(pso);

        if (psr.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
        {
            string error;
            // Checked here so that a bad choice is reported on the command line; the LogFile
            // setter would throw IOException instead.
            if (!IOUtils.IsWriteEnabled(psr.StringResult, out error))
            {
                ed.WriteMessage("\n" + error);
                return;
            }
            ExceptionLogger.LogFile = psr.StringResult;
        }
    }


    private static string ChangeExtension(string filename, string extension) => Path.ChangeExtension(filename, extension);

    /// <summary>
    /// For example, true with "Exception logging" gives "Exception logging enabled".
    /// </summary>
    private static string FormatEnabled(this bool value, string msg)
    {
        var enabled = value ? "enabled" : "disabled";
        return msg + " " + enabled;
    }

    [CommandMethod("TESTXLOG")]
    public static void TestEx()
    {
        ExceptionLogger.Enabled = true;
        Sub1();
    }

    private static void Sub1()
    {
        Sub2();
    }

    private static void Sub2()
    {
        try
        {
            int i = 0;
            // Integer division by zero throws DivideByZeroException; the catch swallows it, but
            // the first-chance handler has already run, so the log gets an entry with this call
            // chain.
            var h = 10 / i;
        }
        catch (System.Exception)
        {
        }
    }
}
