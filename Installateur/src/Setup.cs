/*
 * Performs the file, shortcut and registry work for a per-user installation. Install checks
 * prerequisites, writes the embedded executable through a temporary file, copies the running
 * program as the remover, creates shortcuts and writes the uninstall registry entry. Uninstall
 * reverses these and can also delete the separate user data folder. All paths are fixed at type
 * initialization from the current user's special folders. The static removed flag, set only at the
 * end of a successful Uninstall, is what later lets DeleteRemover schedule deletion of the remover
 * and the install folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace Installateur
{
    internal static class Setup
    {
        /// <summary>Dans AppData\Local\Programs, comme le reste des programmes installés sans droits d'administrateur.</summary>
        public static readonly string Folder = Path.Combine(Special(Environment.SpecialFolder.LocalApplicationData), "Programs", "Voice Lab");
        public static readonly string Exe = Path.Combine(Folder, "VoiceLab.exe");
        private static readonly string Remover = Path.Combine(Folder, "Desinstaller.exe");

        // Les réglages de Voice Lab ne sont pas rangés avec le programme, pour qu'une mise à jour ou une
        // désinstallation ne les touche pas. Ici, on les efface seulement si vous le demandez.
        private static readonly string UserData = Path.Combine(Special(Environment.SpecialFolder.LocalApplicationData), "VoiceLab");
        private static readonly string MenuLink = Path.Combine(Special(Environment.SpecialFolder.Programs), "Voice Lab.lnk");
        private static readonly string DesktopLink = Path.Combine(Special(Environment.SpecialFolder.DesktopDirectory), "Voice Lab.lnk");

        private const string UninstallKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\VoiceLab";
        /// <summary>
        /// Stays false if Uninstall throws partway, so DeleteRemover leaves the remover in place
        /// for a retry.
        /// </summary>
        private static bool removed;

        private static string Special(Environment.SpecialFolder folder) => Environment.GetFolderPath(folder);

        public static bool Installed => File.Exists(Exe);

        /// <summary>Voice Lab a besoin de .NET Framework 4.8, déjà bien installé sur les Windows à jour.</summary>
        public static bool DotNetReady
        {
            get
            {
                // A missing key, or a missing Release value that defaults to 0, makes the check
                // fail; the machine-wide key is only read, never written.
                using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
                    return key != null && Convert.ToInt32(key.GetValue("Release", 0)) >= 528040;
            }
        }

        /// <summary>S'il tourne encore, le programme ne peut pas être remplacé ni supprimé (fichiers verrouillés).</summary>
        private static void CheckNotRunning()
        {
            if (!File.Exists(Exe)) return;
            try
            {
                // Opening with FileShare.None throws an IOException while any process holds the
                // executable open, which is how a running copy is detected; the handle is released
                // at once.
                using (File.Open(Exe, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
            }
            catch (IOException)
            {
                throw new InvalidOperationException("Voice Lab est ouvert. Fermez-le avec le bouton Quitter, puis réessayez.");
            }
        }

        public static void Install(bool desktop)
        {
            if (!DotNetReady)
                throw new InvalidOperationException("Voice Lab a besoin de .NET Framework 4.8. Installez-le avec Windows Update, puis réessayez.");
            CheckNotRunning();

            Directory.CreateDirectory(Folder);

            // On écrit d'abord à côté, pour que le programme déjà en place reste intact si l'installation s'arrête.
            var newExe = Exe + ".nouveau";
            // The program to install is carried as a manifest resource of this assembly and copied
            // byte for byte into the temporary file.
            using (var source = Assembly.GetExecutingAssembly().GetManifestResourceStream("VoiceLab.exe"))
            using (var target = File.Create(newExe))
                source.CopyTo(target);

            // File.Move throws when the destination exists, hence the delete just before it.
            if (File.Exists(Exe)) File.Delete(Exe);
            File.Move(newExe, Exe);

            // Le programme se contient lui-même : on s'en sert aussi pour se désinstaller.
            var self = Assembly.GetExecutingAssembly().Location;
            // When an install runs from the remover itself, source and destination are the same
            // file and File.Copy would throw, so the copy is skipped.
            if (!string.Equals(self, Remover, StringComparison.OrdinalIgnoreCase))
                File.Copy(self, Remover, overwrite: true);

            CreateLink(MenuLink);
            if (desktop) CreateLink(DesktopLink);

            // L'entrée de Programmes et fonctionnalités, pour l'utilisateur courant.
            using (var key = Registry.CurrentUser.CreateSubKey(UninstallKey))
            {
                var version = FileVersionInfo.GetVersionInfo(Exe).FileVersion;
                key.SetValue("DisplayName", Offre.Nom);
                key.SetValue("DisplayVersion", version);
                key.SetValue("DisplayIcon", Exe);
                key.SetValue("Publisher", "Voice Lab");
                key.SetValue("InstallLocation", Folder);
                // Quoted because the install path contains a space; App only looks for the switch
                // among the arguments.
                key.SetValue("UninstallString", "\"" + Remover + "\" /desinstaller");
                key.SetValue("QuietUninstallString", "\"" + Remover + "\" /desinstaller /silencieux");
                // EstimatedSize is in kilobytes: for example 3,145,728 plus 524,288 bytes gives
                // 3,670,016 / 1024 = 3,584.
                key.SetValue("EstimatedSize", (int)((new FileInfo(Exe).Length + new FileInfo(Remover).Length) / 1024L), RegistryValueKind.DWord);
                key.SetValue("NoModify", 1, RegistryValueKind.DWord);
                key.SetValue("NoRepair", 1, RegistryValueKind.DWord);
            }
        }

        public static void Uninstall(bool deleteUserData)
        {
            CheckNotRunning();
            // The remover is not deleted here because it is usually the running process;
            // DeleteRemover deals with it afterwards.
            if (File.Exists(Exe)) File.Delete(Exe);
            DeleteLink(MenuLink);
            DeleteLink(DesktopLink);
            Registry.CurrentUser.DeleteSubKeyTree(UninstallKey, throwOnMissingSubKey: false);
            if (deleteUserData && Directory.Exists(UserData)) Directory.Delete(UserData, recursive: true);
            removed = true;
        }

        /// <summary>
        /// Le désinstalleur ne peut pas se supprimer lui-même pendant qu'il tourne : on demande à une commande
        /// de le faire une fois qu'il est fini. N'agit qu'après une désinstallation aboutie.
        /// </summary>
        public static void DeleteRemover()
        {
            // Returns unless an uninstall succeeded in this process; the ping in the command waits
            // about two seconds so this process can exit before del runs, and rmdir removes the
            // folder only if nothing else is left in it.
            if (!removed || !File.Exists(Remover)) return;
            // Le chemin du programme ne contient jamais de guillemet.
            Process.Start(new ProcessStartInfo("cmd.exe",
                "/c \"ping -n 3 127.0.0.1 >nul & del \"" + Remover + "\" & rmdir \"" + Folder + "\"\"")
            {
                CreateNoWindow = true,
                UseShellExecute = false,
                WorkingDirectory = Path.GetTempPath()
            });
        }

        /// <summary>Raccourci via WScript.Shell, en liaison tardive.</summary>
        private static void CreateLink(string path)
        {
            // CreateShortcut returns an in-memory shortcut object for the path, whether or not the
            // file exists; nothing is written until Save, which replaces any file already there.
            dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
            dynamic link = shell.CreateShortcut(path);
            link.TargetPath = Exe;
            link.WorkingDirectory = Folder;
            link.Description = "Changeur de voix et soundboards";
            link.Save();
        }

        private static void DeleteLink(string path)
        {
            // On ne supprime que les raccourcis qui visent bien Voice Lab (un raccourci copié à la main peut
            // porter le même nom sans être à nous).
            if (!File.Exists(path)) return;
            dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
            dynamic link = shell.CreateShortcut(path);
            // Opening an existing .lnk loads its target, which is compared case-insensitively with
            // the installed executable path.
            if (string.Equals((string)link.TargetPath, Exe, StringComparison.OrdinalIgnoreCase))
                File.Delete(path);
        }
    }
}
