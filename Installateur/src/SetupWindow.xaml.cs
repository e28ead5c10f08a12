/*
 * Drives one install or uninstall run from a small dialog. The constructor fills the texts for the
 * mode, and MainClick runs Setup.Install or Setup.Uninstall on a background thread. It then either
 * shows the error for a retry or switches the dialog into a finished state. The busy flag blocks
 * closing while work runs, and the done flag turns the main button into launch or close. On close
 * the window asks Setup to schedule removal of the remover copy, which does nothing unless an
 * uninstall succeeded.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;

namespace Installateur
{
    /// <summary>
    /// La fenêtre sert à installer (ou mettre à jour) et à désinstaller. <c>remove</c> choisit laquelle.
    /// </summary>
    public partial class SetupWindow : Window
    {
        private readonly bool remove;
        private bool done, busy;

        [DllImport("dwmapi.dll", PreserveSig = true)]
        private static extern int DwmSetWindowAttribute(IntPtr hWnd, int attribute, ref int value, int size);

        public SetupWindow(bool remove)
        {
            this.remove = remove;
            InitializeComponent();

            if (remove)
            {
                Title = "Désinstallation de Voice Lab";
                Heading.Text = "Désinstaller Voice Lab ?";
                Detail.Text = "Vos réglages et les sons que vous avez importés sont gardés, sauf si vous cochez la case.";
                Option.Content = "Effacer aussi mes réglages et mes sons";
                MainButton.Content = "Désinstaller";
            }
            else
            {
                // Update wording appears whenever the program's executable already exists in the
                // install folder.
                var update = Setup.Installed;
                Heading.Text = (update ? "Mettre à jour " : "Installer ") + Offre.Nom;
                Detail.Text = update
                    ? "Vos réglages et vos sons sont gardés."
                    : Offre.Contenu + " Tout tourne sur votre PC. Pas besoin de droits administrateur.";
                Option.Content = "Mettre un raccourci sur le Bureau";
                Option.IsChecked = true;
                MainButton.Content = update ? "Mettre à jour" : "Installer";
            }

            // Cancels every close attempt while the background work runs, including the title bar
            // and Escape through IsCancel, so the window cannot vanish mid-operation.
            Closing += (s, e) => e.Cancel = busy;
            Closed += (s, e) => Setup.DeleteRemover();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // Barre de titre sombre.
            var value = 1;
            DwmSetWindowAttribute(new WindowInteropHelper(this).Handle, 20 /* DWMWA_USE_IMMERSIVE_DARK_MODE */, ref value, sizeof(int));
        }

        private void CloseClick(object sender, RoutedEventArgs e) => Close();

        private async void MainClick(object sender, RoutedEventArgs e)
        {
            if (done)
            {
                // Après une installation, on lance Voice Lab avant de fermer.
                if (!remove)
                    Process.Start(new ProcessStartInfo(Setup.Exe) { WorkingDirectory = Setup.Folder });
                Close();
                return;
            }

            // Read on the UI thread before Task.Run, because the worker lambda must not touch WPF
            // controls.
            var option = Option.IsChecked == true;
            Problem.Visibility = Visibility.Collapsed;
            MainButton.IsEnabled = CloseButton.IsEnabled = Option.IsEnabled = false;
            busy = true;

            string error = null;
            try
            {
                // An exception thrown inside Task.Run resurfaces at this await and is caught
                // below, back on the UI thread.
                await Task.Run(() => { if (remove) Setup.Uninstall(option); else Setup.Install(option); });
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }

            busy = false;
            MainButton.IsEnabled = CloseButton.IsEnabled = Option.IsEnabled = true;

            if (error != null)
            {
                Problem.Text = error;
                Problem.Visibility = Visibility.Visible;
                // done stays false, so the next click repeats the same operation with the checkbox
                // value at that moment.
                MainButton.Content = "Réessayer";
                return;
            }

            done = true;
            Option.Visibility = Visibility.Collapsed;
            if (remove)
            {
                Heading.Text = "Voice Lab est désinstallé";
                Detail.Text = option ? "Vos réglages et vos sons ont été effacés." : "Vos réglages et vos sons sont gardés pour une prochaine fois.";
                // After an uninstall there is nothing to launch, so only the main button, now
                // labelled to close, remains.
                CloseButton.Visibility = Visibility.Collapsed;
                MainButton.Content = "Fermer";
            }
            else
            {
                Heading.Text = Offre.Nom + " est installé";
                Detail.Text = "Vous le retrouverez dans le menu Démarrer" + (option ? " et sur le Bureau." : ".");
                CloseButton.Content = "Fermer";
                MainButton.Content = "Lancer Voice Lab";
            }
        }
    }
}
