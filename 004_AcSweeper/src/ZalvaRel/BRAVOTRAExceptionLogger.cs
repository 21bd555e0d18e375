using System;
using System.IO;

namespace ZalvaRel
{
    /// <summary>
    /// Logs every exception the moment it is thrown, caught or not. It starts when the class is
    /// first touched and stays on for the life of the process, because nothing unsubscribes.
    /// </summary>
    public static class BRAVOTRAExceptionLogger
    {
        private static readonly string LogFilePath;

        static BRAVOTRAExceptionLogger() 
        {
            LogFilePath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                "BRAVOTRAException.log");
            
            AppDomain.CurrentDomain.FirstChanceException += OnFirstChanceException;

            // создаём файл при необходимости
            if (!File.Exists(LogFilePath))
                File.Create(LogFilePath).Dispose();
        }

        // Set while this thread logs, so an exception thrown by the logging itself is not logged again.
        [ThreadStatic] private static bool _logging;

        private static void OnFirstChanceException(object? sender, System.Runtime.ExceptionServices.FirstChanceExceptionEventArgs e)
        {
            if (_logging) return;
            _logging = true;
            try
            {
                var message = $"[{DateTime.Now}] Exception: {e.Exception.GetType().Name}\n" +
                              $"Message: {e.Exception.Message}\n" +
                              $"StackTrace: {e.Exception.StackTrace}\n\n";

                // Any failure while writing is swallowed so the handler itself never throws.
                File.AppendAllText(LogFilePath, message);
            }
            catch { }
            finally { _logging = false; }
        }
        //функция пустышка, чтобы не вычисляемый "кодом программы" класс static инициировал функции. 
        public static void Initialize() { }
    }
}
