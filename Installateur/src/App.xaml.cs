/*
 * Chooses install or uninstall from the command-line switches; with /silencieux it runs Setup
 * without a window and exits with code 1 on any exception or 0 otherwise, and without that switch
 * it opens the setup window in the chosen mode.
 */
using System;
using System.Linq;
using System.Windows;

namespace Installateur
{
    /// <summary>
    /// Un seul programme : l'installeur et le désinstalleur. Programmes et fonctionnalités lance sa copie
    /// Desinstaller.exe avec /desinstaller (et /silencieux pour le faire sans fenêtre).
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            var remove = e.Args.Contains("/desinstaller");

            if (e.Args.Contains("/silencieux"))
            {
                var code = 0;
                try
                {
                    // Silent mode always keeps user data and always adds the desktop shortcut.
                    if (remove) { Setup.Uninstall(false); Setup.DeleteRemover(); }
                    else Setup.Install(true);
                }
                catch (Exception) { code = 1; }
                Shutdown(code);
                return;
            }

            new SetupWindow(remove).Show();
        }
    }
}
