/*
 * Logs every first-chance exception in the app domain to a file while Enabled is true, and can
 * echo it to the active drawing's command line. Each entry holds the time, exception type, drawing
 * name, message and stack trace, followed by a dashed separator. LogFile defaults to Exception.log
 * in an AcMgdLib folder under local application data, and its writability is checked when the path
 * is resolved or changed. Write echoes directly on a thread that has a synchronization context and
 * otherwise posts to the context captured earlier.
 */
using Autodesk.AutoCAD.Internal;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using static Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace AcMgdLib.Diagnostics;

public static class ExceptionLogger
{
    const string EXCEPTION_LOG_FILENAME = "Exception.log";

    const string EXCEPTION_LOG_FOLDER = "AcMgdLib";

    private static readonly string appDataFolder;

    private static string logFolderPath;

    private static string logFilePath;

    /// <summary>
    /// Captured from the thread that first touches the class; if that thread has none, the Context
    /// getter tries again on each later read until one is found.
    /// </summary>
    private static SynchronizationContext context;

    private static bool enabled;

    private static readonly Autodesk.AutoCAD.ApplicationServices.DocumentCollection docs;

    private static readonly string logSeperator;

    public static SynchronizationContext Context => (context ?? (context = SynchronizationContext.Current));

    public static string LogFile { get => GetLogFile(); set => SetLogFile(value); }

    static ExceptionLogger()
    {
        appDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        logFolderPath = Path.Combine(appDataFolder, EXCEPTION_LOG_FOLDER);
        logFilePath = null;
        enabled = false;
        docs = DocumentManager;
        // Eighty dashes and a newline, appended after every entry so that entries stay apart in
        // the file.
        logSeperator = new string('-', 80) + "\n";

        context = SynchronizationContext.Current;
    }

    public static bool Enabled
    {
        get { return enabled; }
        set
        {
            // The XOR is true only when the new value differs, so setting true twice (as TESTXLOG
            // does after XLOG) never attaches the handler a second time.
            if (enabled ^ value)
            {
                AppDomain adom = AppDomain.CurrentDomain;
                enabled = value;

                if (value)
                {
                    adom.FirstChanceException += firstChanceException;
                }
                else adom.FirstChanceException -= firstChanceException;
            }
        }
    }
    public static bool ConsoleOutput { get; internal set; }

    private static string GetLogFile()
    {
        if (string.IsNullOrEmpty(logFilePath))
        {
            Directory.CreateDirectory(logFolderPath);
            logFilePath = Path.Combine(logFolderPath, EXCEPTION_LOG_FILENAME);
            if (!IOUtils.IsWriteEnabled(logFilePath, out var error))
            {
                //logger failed, throw exception
                throw new IOException(error);
            }
        }

        return logFilePath;
    }

    /// <summary>
    /// Rejects null or blank paths, trims the rest and, for a different file, takes its folder; a
    /// bare name such as x.log has no folder and lands in the app domain base directory. Throws
    /// IOException when the result can't be written.
    /// </summary>
    private static string SetLogFile(string path)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            throw new ArgumentException(nameof(path));
        }

        path = path.Trim();

        if (!CoreUtils.AreFilesSame(logFilePath, path))
        {
            var dir = Path.GetDirectoryName(path);

            if (string.IsNullOrEmpty(dir))//use appdomain directory
            {
                dir = AppDomain.CurrentDomain.BaseDirectory;
            }
            else Directory.CreateDirectory(dir);

            logFolderPath = dir;
            logFilePath = Path.Combine(dir, Path.GetFileName(path));
        }

        if (!IOUtils.IsWriteEnabled(logFilePath, out var error))
        {
            //logger failed, throw exception
            throw new IOException(error);
        }

        return logFilePath;
    }

    // Set while this thread logs, so an exception thrown by the logging itself is not logged again.
    [ThreadStatic] private static bool logging;

    private static void firstChanceException(object sender, FirstChanceExceptionEventArgs e)
    {
        if (logging) return;
        logging = true;
        try
        {
            // Skips this handler's own frame and asks for file and line data where symbols exist.
            StackTrace stackTrace = new StackTrace(1,true);
            var message = $"[{DateTime.Now}] Exception: {e.Exception.GetType().Name}\n" +
                          $"Document: {ActiveDocName}\n" +
                          $"Message: {e.Exception.Message}\n{stackTrace.ToString()}";

            // Any failure here, including the IOException that LogFile can throw, falls to the
            // catch, where a beep is the only signal.
            File.AppendAllText(LogFile, message + logSeperator);
            Write("\n" + message); //print nice message
        }
        catch
        {
            Console.Beep();
        }
        finally
        {
            logging = false;
        }
    }

    private static string ActiveDocName
    {
        get
        {
            var doc = DocumentManager.MdiActiveDocument;
            if (doc is null)
                return "(no document)";
            if (doc.IsNamedDrawing)
                return doc.Name;
            return "(untitled)";
        }
    }

    /// <summary>
    /// Counts any thread with a synchronization context as the main one.
    /// </summary>
    static bool IsMainThread
    {
        get { return SynchronizationContext.Current != null; }
    }

    public static void Write(string msg)
    {
        if (ConsoleOutput)
        {
            if (IsMainThread)
                WriteLn(msg);
            else Context?.Post((o) => WriteLn(msg), null);
        }
    }

    private static void WriteLn(string msg)
    {
        var doc = DocumentManager.MdiActiveDocument;
        if (doc != null)
            doc.Editor.WriteMessage("\n" + msg);
    }

}
