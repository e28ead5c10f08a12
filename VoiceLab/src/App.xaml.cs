/*
 * Keeps one instance running through a named auto-reset event and turns unhandled UI-thread errors
 * into a log line and a message. A later launch signals the event and exits, and the first
 * instance then calls Reopen on its window.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;

namespace VoiceLab
{
    public partial class App : Application
    {
        EventWaitHandle show;

        protected override void OnStartup(StartupEventArgs e)
        {
            // Une seule instance à la fois : la deuxième demande à la première de se montrer.
            show = new EventWaitHandle(false, EventResetMode.AutoReset, "VoiceLab.Ouvrir", out bool premiere);
            if (!premiere)
            {
                show.Set();
                // Exit stops this process before base.OnStartup opens a window.
                Environment.Exit(0);
            }

            // Timeout -1 waits forever, and false re-arms the wait after each signal; the
            // pool-thread callback posts Reopen to the UI dispatcher.
            ThreadPool.RegisterWaitForSingleObject(show, (state, timeout) =>
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (MainWindow is MainWindow f) f.Reopen();
                })), null, -1, false);

            // Une erreur inattendue ne doit pas fermer l'application en silence :
            // on la note, on l'explique, et Voice Lab continue.
            DispatcherUnhandledException += (s, a) =>
            {
                a.Handled = true;
                string dossier = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VoiceLab");
                // Write failures are swallowed so logging cannot throw inside the handler.
                try { File.AppendAllText(Path.Combine(dossier, "erreurs.txt"), DateTime.Now + "\r\n" + a.Exception + "\r\n\r\n"); } catch { }
                bool demarre = MainWindow != null && MainWindow.IsLoaded;
                MessageBox.Show((demarre ? "Voice Lab a rencontré un problème, mais continue de tourner."
                                         : "Voice Lab n'a pas pu démarrer.") + "\n\n" + a.Exception.Message,
                                "Voice Lab", MessageBoxButton.OK, MessageBoxImage.Warning);
                // Exit code 1 marks a failed start.
                if (!demarre) Shutdown(1);
            };
            base.OnStartup(e);
        }
    }
}
