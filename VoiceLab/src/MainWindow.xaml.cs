/*
 * The voice changer's window. It starts the audio engine and disposes it with the window, fills
 * the voice cards, the saturation buttons and the faders, the sound boards and their pads, the
 * Spotify look and the device lists, and keeps every choice in the settings file. A timer redraws
 * the scope, the meters and the pads' progress. What the edition lacks shows its message instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Speech.Recognition;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;

namespace VoiceLab
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// These are edition names quoted by Allowed in the lock message. Paid covers voices,
        /// boards, import and hotkeys, and Pro covers saving voices and transcription. Mine is the
        /// title of the board of imported sounds.
        /// </summary>
        private const string Paid = "Voice Lab et Voice Lab Pro";
        private const string Pro = "Voice Lab Pro";
        private const string Mine = "Mes sons";

        // Les réglages et les sons importés, à part du programme (l'installeur les garde).
        private static readonly string Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VoiceLab");
        /// <summary>
        /// Imported WAV files are copied here under names built by MyFile, and LoadBoards reads
        /// them back from here at start.
        /// </summary>
        private static readonly string SoundFolder = Path.Combine(Folder, "Sons");

        /// <summary>
        /// It is started in the constructor and disposed when the window closes, after
        /// SaveSettings, which still reads its voice, mode and switches.
        /// </summary>
        private readonly AudioEngine engine = new AudioEngine();
        private readonly Settings settings;
        /// <summary>
        /// 33 ms gives about 30 calls a second to Refresh, which redraws the scope, the meters and
        /// the pads' progress.
        /// </summary>
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(33) };
        /// <summary>
        /// Peak strips of the pads on screen, keyed "board|sound". OpenBoard empties it, so Refresh
        /// only updates the pads of the open board.
        /// </summary>
        private readonly Dictionary<string, PeaksView> padViews = new Dictionary<string, PeaksView>();
        /// <summary>The sound of each global hotkey; the hotkey's id is its index plus one.</summary>
        private readonly List<string> hotkeys = new List<string>();
        /// <summary>
        /// The native handle exists only from SourceInitialized on. Every hotkey is registered and
        /// unregistered against it.
        /// </summary>
        private IntPtr handle;
        /// <summary>
        /// Path of the last file recording was started into. RecordClick reports it and
        /// TranscribeClick reads it.
        /// </summary>
        private string lastRecording;

        /// <summary>
        /// DwmSetWindowAttribute gives the dark title bar. RegisterHotKey and UnregisterHotKey
        /// manage the system-wide shortcuts, which reach Hook as WM_HOTKEY.
        /// </summary>
        [DllImport("dwmapi.dll")] private static extern int DwmSetWindowAttribute(IntPtr window, int attribute, ref int value, int size);
        [DllImport("user32.dll")] private static extern bool RegisterHotKey(IntPtr window, int id, int modifiers, int key);
        [DllImport("user32.dll")] private static extern bool UnregisterHotKey(IntPtr window, int id);

        public MainWindow()
        {
            InitializeComponent();
            // The folder must exist before Settings gets its file path inside it.
            Directory.CreateDirectory(Folder);
            settings = new Settings(Path.Combine(Folder, "reglages.txt"));
            Title = Edition.Name;
            if (settings.FirstRun) Hint.Visibility = Visibility.Visible;

            // Failed is raised on the audio thread.
            engine.Failed += message => Dispatcher.BeginInvoke(new Action(() =>
            {
                // This runs on the UI thread through BeginInvoke. After the message, both toggles
                // are reset from the engine, because a failure may have stopped recording or
                // listening while the buttons still show them on.
                Say(message);
                RecordButton.IsChecked = engine.Recording;
                HearButton.IsChecked = engine.HearVoice;
            }));
            // The engine starts before the Load steps, because they push the saved levels into it
            // and open the saved devices on it.
            engine.Start();

            // Order matters here. LoadVoices builds the saturation buttons that LoadLevels checks
            // through ChooseMode.
            LoadVoices();
            LoadLevels();
            LoadBoards();
            LoadLook();
            LoadDevices();

            timer.Tick += (s, e) => Refresh();
            timer.Start();
            SourceInitialized += (s, e) =>
            {
                // DarkTitle and hotkey registration both need the native handle. The hook is added
                // before RegisterKeys so that key presses are routed to Hook.
                DarkTitle(this);
                handle = new WindowInteropHelper(this).Handle;
                HwndSource.FromHwnd(handle).AddHook(Hook);
                RegisterKeys();
            };
            Closed += (s, e) =>
            {
                // Teardown runs in this order. The timer stops so Refresh no longer polls the
                // engine. Hotkeys are released while the handle is still valid. Settings are saved
                // while the engine still holds its state. Only then is the engine disposed.
                timer.Stop();
                UnregisterKeys();
                SaveSettings();
                engine.Dispose();
            };
        }

        /// <summary>Brings the window back when Voice Lab is launched a second time.</summary>
        public void Reopen()
        {
            // Show covers a hidden window, the state change restores a minimized one, and Activate
            // brings it to the foreground.
            Show();
            if (WindowState == WindowState.Minimized) WindowState = WindowState.Normal;
            Activate();
        }

        /// <summary>Barre de titre sombre ; sans effet avant Windows 10.</summary>
        public static void DarkTitle(Window window)
        {
            int on = 1;
            // The window needs a handle, so this is called from SourceInitialized; the returned
            // code is ignored.
            DwmSetWindowAttribute(new WindowInteropHelper(window).Handle, 20 /* DWMWA_USE_IMMERSIVE_DARK_MODE */, ref on, sizeof(int));
        }

        private void Say(string message) { Status.Text = message; }

        /// <summary>Shows the edition's message when a feature is not in it.</summary>
        private bool Allowed(bool allowed, string what, string editions)
        {
            // For a locked board "Animaux" the message reads "🔒 La planche « Animaux » : pas dans
            // ", then the edition name, then ", c'est dans Voice Lab et Voice Lab Pro." The flag
            // is returned unchanged so callers can write if (!Allowed(...)) return.
            if (!allowed) Say("🔒 " + what + " : pas dans " + Edition.Name + ", c'est dans " + editions + ".");
            return allowed;
        }

        // ---- Voix ----------------------------------------------------------

        private void LoadVoices()
        {
            foreach (string name in VoiceEffects.Names)
            {
                string voice = name;
                // Locked voices still get a card, drawn at 35% opacity with a padlock before the
                // name.
                bool open = Edition.HasVoice(voice);
                var card = new StackPanel { Width = 84 };
                card.Children.Add(new Image { Source = Photos.Get(voice, 220), Width = 80, Height = 80, Stretch = Stretch.UniformToFill, Opacity = open ? 1 : 0.35 });
                card.Children.Add(new TextBlock { Text = (open ? "" : "🔒 ") + voice, TextAlignment = TextAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis });
                var button = new Button { Content = card, Margin = new Thickness(0, 0, 8, 8), Padding = new Thickness(4), ToolTip = voice };
                button.Click += (s, e) =>
                {
                    // The edition is checked again at click time, so a locked card only shows the
                    // lock message.
                    if (Allowed(Edition.HasVoice(voice), "La voix « " + voice + " »", Paid)) ChooseVoice(voice);
                };
                VoiceList.Children.Add(button);
            }

            // There is one radio button per SaturationMode value, all in the group "Saturation",
            // so checking one unchecks the others.
            foreach (SaturationMode each in Enum.GetValues(typeof(SaturationMode)))
            {
                SaturationMode mode = each;
                var wave = new ModeWave { Mode = mode, Width = 100, Height = 34 };
                wave.SetResourceReference(ModeWave.StrokeProperty, "Accent");
                var content = new StackPanel();
                content.Children.Add(wave);
                content.Children.Add(new TextBlock { Text = mode.ToString(), HorizontalAlignment = HorizontalAlignment.Center });
                // Tag holds the mode so ChooseMode can find the matching button.
                var button = new RadioButton { Content = content, GroupName = "Saturation", Tag = mode, Foreground = Pencil.Color("#F6F3EE"), Margin = new Thickness(0, 0, 6, 6) };
                // Checked fires only when a button becomes checked, so setting IsChecked from
                // ChooseMode is enough to reach the engine.
                button.Checked += (s, e) => engine.Effects.Mode = mode;
                Modes.Children.Add(button);
            }
        }

        private void ChooseVoice(string voice)
        {
            // The engine gets the voice first, then the name, blurred backdrop and photo follow.
            // The pitch fader is collapsed for voices that take no pitch.
            engine.Effects.Voice = voice;
            VoiceName.Text = voice;
            Backdrop.Source = Photos.Blurred(voice);
            Photo.Fill = new ImageBrush(Photos.Get(voice, 360)) { Stretch = Stretch.UniformToFill };
            PitchFader.Visibility = VoiceEffects.TakesPitch(voice) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ChooseMode(SaturationMode mode)
        {
            // The button whose Tag equals the mode is checked and the rest are cleared. Its
            // Checked handler then passes the mode to the engine.
            foreach (RadioButton button in Modes.Children) button.IsChecked = (SaturationMode)button.Tag == mode;
        }

        private void LoadLevels()
        {
            // A missing saved voice, or one the current edition lacks, falls back to "Naturelle".
            string voice = settings.Get("voix", "Naturelle");
            ChooseVoice(Edition.HasVoice(voice) ? voice : "Naturelle");
            SaturationMode mode;
            // An absent or unparsable saved mode gives SaturationMode.Sans.
            ChooseMode(Enum.TryParse(settings.Get("mode", ""), out mode) ? mode : SaturationMode.Sans);
            // Faders shown as percentages are divided by 100, so a saved drive of 40 reaches the
            // engine as 0.4. Pitch, gate and maximum gain pass through unchanged.
            Level(DriveFader, "drive", v => engine.Effects.Drive = (float)(v / 100));
            Level(PitchFader, "hauteur", v => engine.Effects.Pitch = (float)v);
            Level(VoiceFader, "volumeVoix", v => engine.VoiceVolume = (float)(v / 100));
            Level(SoundFader, "volumeSons", v => engine.SoundVolume = (float)(v / 100));
            Level(HeadFader, "volumeCasque", v => engine.HeadphoneVolume = (float)(v / 100));
            Level(GateFader, "filtre", v => engine.Mic.Gate = (float)v);
            Level(GainFader, "gainMax", v => engine.Mic.MaxGain = (float)v);
            // The switches are stored as 1 or 0, and any other saved number counts as off. The
            // engine and the button both get the value.
            HearButton.IsChecked = engine.HearVoice = settings.Get("entendre", 0.0) == 1;
            SaturateSoundsBox.IsChecked = engine.SaturateSounds = settings.Get("saturerSons", 0.0) == 1;
            ListSavedVoices();
        }

        /// <summary>A fader starts at its saved value; each change goes to the engine and the settings.</summary>
        private void Level(Fader fader, string key, Action<double> apply)
        {
            // A missing key gives the fader's Origin. The value is applied once now, so the engine
            // matches the saved state before any change. Each later change is applied and saved at
            // once.
            fader.Value = settings.Get(key, fader.Origin);
            apply(fader.Value);
            fader.Changed += () => { apply(fader.Value); settings.Set(key, fader.Value); };
        }

        private void HearClick(object sender, RoutedEventArgs e) { engine.HearVoice = HearButton.IsChecked == true; }

        private void SaturateSoundsClick(object sender, RoutedEventArgs e) { engine.SaturateSounds = SaturateSoundsBox.IsChecked == true; }

        private void RecordClick(object sender, RoutedEventArgs e)
        {
            // The toggle has already flipped when Click runs. Unchecked now means a recording was
            // running, and it is stopped here.
            if (RecordButton.IsChecked != true)
            {
                try
                {
                    engine.StopRecording();
                    Say("Enregistré : " + lastRecording);
                }
                catch (IOException ex) { Say("Enregistrement interrompu : " + ex.Message); }
                return;
            }
            // The button stays unchecked until the file is chosen and recording has really
            // started. Cancelling the dialog or a failed start leaves it off.
            RecordButton.IsChecked = false;
            // The default name carries the current date and time as yyyy-MM-dd HH-mm-ss, with
            // dashes because colons are not allowed in file names.
            var save = new SaveFileDialog
            {
                Filter = "Son WAV|*.wav",
                FileName = "Voice Lab " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + ".wav",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic),
            };
            if (save.ShowDialog(this) != true) return;
            try
            {
                engine.StartRecording(save.FileName);
                // lastRecording is set only after StartRecording succeeded, so TranscribeClick
                // never gets a path that was not recorded into.
                lastRecording = save.FileName;
                RecordButton.IsChecked = true;
                Say("Enregistrement en cours : tout ce qui part vers Discord.");
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Say("Impossible d'enregistrer : " + ex.Message);
            }
        }

        private void PlayFileClick(object sender, RoutedEventArgs e)
        {
            var pick = new OpenFileDialog { Filter = "Son WAV|*.wav", Title = "Passer un fichier dans la voix" };
            if (pick.ShowDialog(this) != true) return;
            try
            {
                // The whole file is read into samples and played through the current voice, like
                // the microphone is.
                engine.PlayVoice(WavWriter.Read(pick.FileName));
                Say("« " + Path.GetFileName(pick.FileName) + " » passe dans la voix " + engine.Effects.Voice + ".");
            }
            catch (Exception ex) when (ex is IOException || ex is InvalidDataException || ex is UnauthorizedAccessException)
            {
                Say(ex.Message);
            }
        }

        private void SaveVoiceClick(object sender, RoutedEventArgs e)
        {
            if (!Allowed(Edition.CanSaveVoices, "Sauver ses voix", Pro)) return;
            string name = Dialogs.AskName(this, "Sauver la voix");
            if (name == null) return;
            // The voice is stored under "voix.<name>" as "voice;mode;drive;pitch", for example
            // "Naturelle;Sans;40;0". Numbers use the invariant culture so a decimal comma cannot
            // clash with the split. Saving under an existing name overwrites it.
            settings.Set("voix." + name, string.Join(";", engine.Effects.Voice, engine.Effects.Mode.ToString(),
                DriveFader.Value.ToString(CultureInfo.InvariantCulture), PitchFader.Value.ToString(CultureInfo.InvariantCulture)));
            ListSavedVoices();
        }

        private void ListSavedVoices()
        {
            // Substring(5) strips the "voix." prefix, leaving the names the user typed.
            SavedVoices.ItemsSource = settings.Keys("voix.").Select(k => k.Substring(5)).ToList();
        }

        private void SavedVoiceChosen(object sender, SelectionChangedEventArgs e)
        {
            // A missing entry yields "", which splits into one part and is then rejected by the
            // length check.
            string[] part = settings.Get("voix." + SavedVoices.SelectedItem, "").Split(';');
            SaturationMode mode;
            double drive, pitch;
            // Entries without exactly four parts, or whose mode or numbers don't parse, are
            // ignored without a message.
            if (part.Length != 4 || !Enum.TryParse(part[1], out mode)
                || !double.TryParse(part[2], NumberStyles.Float, CultureInfo.InvariantCulture, out drive)
                || !double.TryParse(part[3], NumberStyles.Float, CultureInfo.InvariantCulture, out pitch)) return;
            // A saved voice may name a voice the current edition lacks, and it is refused with the
            // lock message.
            if (!Allowed(Edition.HasVoice(part[0]), "La voix « " + part[0] + " »", Paid)) return;
            ChooseVoice(part[0]);
            ChooseMode(mode);
            DriveFader.Value = drive;
            PitchFader.Value = pitch;
        }

        private async void TranscribeClick(object sender, RoutedEventArgs e)
        {
            if (!Allowed(Edition.CanTranscribe, "La transcription", Pro)) return;
            // Transcription needs a finished file: something must have been recorded, and the
            // recording must be stopped.
            if (lastRecording == null || engine.Recording)
            {
                Say("Enregistrez d'abord quelque chose, puis arrêtez l'enregistrement.");
                return;
            }
            // The path is copied before the await so the work reads the file chosen at click time.
            string path = lastRecording;
            Say("Transcription en cours…");
            try
            {
                // Recognition runs on a pool thread. The text is then written next to the WAV with
                // a .txt extension, so "x.wav" gives "x.txt", replacing any earlier text.
                string text = await Task.Run(() => Transcribe(path));
                File.WriteAllText(Path.ChangeExtension(path, ".txt"), text);
                Say("Transcription : " + text);
            }
            catch (Exception ex) when (ex is IOException || ex is ArgumentException || ex is InvalidOperationException || ex is UnauthorizedAccessException)
            {
                Say("Transcription impossible : " + ex.Message);
            }
        }

        /// <summary>French dictation over the whole file, by the speech recognizer of Windows.</summary>
        private static string Transcribe(string path)
        {
            var text = new StringBuilder();
            using (var done = new ManualResetEventSlim())
            using (var recognizer = new SpeechRecognitionEngine(new CultureInfo("fr-FR")))
            {
                // Free dictation replaces a fixed grammar, and the input is the WAV file, not a
                // microphone.
                recognizer.LoadGrammar(new DictationGrammar());
                recognizer.SetInputToWaveFile(path);
                // Each recognized phrase gets a trailing space, which the final Trim removes from
                // the last one.
                recognizer.SpeechRecognized += (s, e) => text.Append(e.Result.Text).Append(' ');
                recognizer.RecognizeCompleted += (s, e) => done.Set();
                // Multiple mode keeps recognizing phrase after phrase until the file ends.
                // RecognizeCompleted then sets the event, and Wait blocks this worker thread until
                // it does.
                recognizer.RecognizeAsync(RecognizeMode.Multiple);
                done.Wait();
            }
            return text.ToString().Trim();
        }

        private void Refresh()
        {
            // The timer calls this on the UI thread about 30 times a second.
            engine.CopyScope(Scope.Samples);
            Scope.InvalidateVisual();
            MicMeter.Level = engine.Mic.Raw;
            CastMeter.Level = engine.Peak;
            // Progress maps the keys of playing sounds to their position. Pads missing from it get
            // 0, so a finished sound's strip returns to idle.
            var progress = engine.Progress();
            foreach (var pad in padViews)
            {
                double done;
                pad.Value.Progress = progress.TryGetValue(pad.Key, out done) ? done : 0;
            }
        }

        // ---- Sons ----------------------------------------------------------

        private void LoadBoards()
        {
            // Imported sounds load only in editions that can import. Each "son.<name>" setting
            // holds the icon, and the samples come from MyFile(name).
            if (Edition.CanImport)
                foreach (string key in settings.Keys("son."))
                {
                    string name = key.Substring(4);
                    try { MyBoard().Add(new PackSound { Name = name, Icon = settings.Get(key, "note"), Samples = WavWriter.Read(MyFile(name)) }); }
                    catch (Exception ex) when (ex is IOException || ex is InvalidDataException || ex is UnauthorizedAccessException)
                    {
                        // A sound whose file fails to read is left out and the reason shown, and
                        // the rest still load.
                        Say("Le son « " + name + " » n'a pas pu être lu : " + ex.Message);
                    }
                }
            ShowDashboard();
        }

        private static string MyFile(string name)
        {
            // Characters not allowed in file names are dropped, so "a/b?c" becomes "abc.wav". Two
            // names that differ only by such characters share one file.
            return Path.Combine(SoundFolder, string.Concat(name.Split(Path.GetInvalidFileNameChars())) + ".wav");
        }

        /// <summary>The board of imported sounds, added after the others the first time.</summary>
        private static List<PackSound> MyBoard()
        {
            // Boards is a list of pairs. When no pair has the key, FirstOrDefault returns a
            // default pair whose Value is null.
            var board = SoundPack.Boards.FirstOrDefault(b => b.Key == Mine).Value;
            if (board != null) return board;
            board = new List<PackSound>();
            // The board is created on first need and appended last. Boards is static, so later
            // calls find this same list.
            SoundPack.Boards.Add(new KeyValuePair<string, List<PackSound>>(Mine, board));
            return board;
        }

        private void ShowDashboard()
        {
            // Each board becomes a row with Board and Detail for the list's bindings. Locked
            // boards show the editions that have them instead of a sound count.
            BoardList.ItemsSource = SoundPack.Boards.Select(b => new
            {
                Board = b.Key,
                Detail = Edition.HasBoard(b.Key) ? b.Value.Count + " sons" : "🔒 " + Paid,
            }).ToList();
            BoardView.Visibility = Visibility.Collapsed;
            Dashboard.Visibility = Visibility.Visible;
        }

        private void DashboardClick(object sender, RoutedEventArgs e) { ShowDashboard(); }

        private void BoardClick(object sender, RoutedEventArgs e)
        {
            // The board title is carried in the clicked element's Tag.
            string board = (string)((FrameworkElement)sender).Tag;
            if (Allowed(Edition.HasBoard(board), "La planche « " + board + " »", Paid)) OpenBoard(board);
        }

        private void OpenBoard(string board)
        {
            BoardTitle.Text = board;
            Pads.Children.Clear();
            padViews.Clear();
            // Pads are rebuilt from nothing for this board, and Pad registers each one in
            // padViews.
            foreach (var sound in SoundPack.Boards.First(b => b.Key == board).Value) Pads.Children.Add(Pad(board, sound));
            Dashboard.Visibility = Visibility.Collapsed;
            BoardView.Visibility = Visibility.Visible;
        }

        private Button Pad(string board, PackSound sound)
        {
            // "board|sound" is the key shared by playback, padViews, the hotkey list and the
            // "raccourci." settings.
            string key = board + "|" + sound.Name;
            var peaks = new PeaksView { Height = 22, Idle = Pencil.Color("#55506B"), Played = (Brush)FindResource("Accent") };
            // The peak strip is measured once from the samples when the pad is built.
            peaks.SetPeaks(PeaksView.Measure(sound.Samples));
            padViews[key] = peaks;
            var content = new StackPanel { Width = 130 };
            content.Children.Add(new IconView { Icon = sound.Icon, Width = 48, Height = 48, Margin = new Thickness(0, 0, 0, 6) });
            content.Children.Add(new TextBlock { Text = sound.Name, TextTrimming = TextTrimming.CharacterEllipsis, Margin = new Thickness(0, 0, 0, 6) });
            content.Children.Add(peaks);
            var pad = new Button { Content = content, Margin = new Thickness(0, 0, 10, 10), Padding = new Thickness(10) };
            // When Parse gives null, the pad gets no shortcut tooltip.
            var shortcut = Shortcut.Parse(settings.Get("raccourci." + key, null));
            if (shortcut != null) pad.ToolTip = "Raccourci : " + shortcut;
            pad.Click += (s, e) => Toggle(key);
            var assign = new MenuItem { Header = "Raccourci clavier…" };
            assign.Click += (s, e) => AssignKey(key, sound.Name, pad);
            pad.ContextMenu = new ContextMenu();
            pad.ContextMenu.Items.Add(assign);
            return pad;
        }

        /// <summary>A pad plays its sound, or stops it if it is playing.</summary>
        private void Toggle(string key)
        {
            // A playing pad is stopped. Otherwise the sound is found by rebuilding each key and
            // played under that same key, so the next press finds it playing.
            if (engine.IsPlaying(key))
            {
                engine.StopSound(key);
                return;
            }
            foreach (var board in SoundPack.Boards)
                foreach (var sound in board.Value)
                    if (board.Key + "|" + sound.Name == key) engine.PlaySound(key, sound.Samples, 1f, false);
        }

        private void StopAllClick(object sender, RoutedEventArgs e) { engine.StopSounds(); }

        private void ImportClick(object sender, RoutedEventArgs e)
        {
            if (!Allowed(Edition.CanImport, "L'import de sons", Paid)) return;
            var pick = new OpenFileDialog { Filter = "Son WAV|*.wav", Title = "Importer un son" };
            if (pick.ShowDialog(this) != true) return;
            string name = Dialogs.AskName(this, "Importer un son");
            if (name == null) return;
            // Without a chosen icon, the pad gets "note".
            string icon = Dialogs.AskIcon(this) ?? "note";
            try
            {
                // The WAV is read before it is copied, so a file that fails to parse never reaches
                // the sounds folder.
                var data = WavWriter.Read(pick.FileName);
                Directory.CreateDirectory(SoundFolder);
                File.Copy(pick.FileName, MyFile(name), true);
                var board = MyBoard();
                // Importing under an existing name replaces that sound, so pad keys stay unique
                // within the board.
                board.RemoveAll(s => s.Name == name);
                board.Add(new PackSound { Name = name, Icon = icon, Samples = data });
                // The setting records the name and icon, and LoadBoards reads it back at the next
                // start.
                settings.Set("son." + name, icon);
                OpenBoard(Mine);
                Say("« " + name + " » est dans " + Mine + ".");
            }
            catch (Exception ex) when (ex is IOException || ex is InvalidDataException || ex is UnauthorizedAccessException)
            {
                Say(ex.Message);
            }
        }

        // ---- Raccourcis clavier, valables dans tout Windows -----------------

        private void AssignKey(string key, string name, Button pad)
        {
            if (!Allowed(Edition.CanAssignKeys, "Les raccourcis clavier", Paid)) return;
            var shortcut = Dialogs.AskShortcut(this, name);
            if (shortcut == null) return;
            // The shortcut is saved under the pad's key, then every hotkey is registered again so
            // the new one works at once.
            settings.Set("raccourci." + key, shortcut.Save());
            pad.ToolTip = "Raccourci : " + shortcut;
            RegisterKeys();
        }

        private void RegisterKeys()
        {
            // Registration always starts empty: old ids are released first, and an edition without
            // shortcuts ends with none.
            UnregisterKeys();
            if (!Edition.CanAssignKeys) return;
            foreach (string setting in settings.Keys("raccourci."))
            {
                var shortcut = Shortcut.Parse(settings.Get(setting, ""));
                if (shortcut == null) continue;
                // Each pad key is appended before registering, so its id is its position plus one.
                // The key is kept even when registration fails, which keeps later ids in step.
                hotkeys.Add(setting.Substring("raccourci.".Length));
                // ModifierKeys has the values of MOD_ALT, MOD_CONTROL and MOD_SHIFT; 0x4000 is
                // MOD_NOREPEAT, so holding the keys plays the sound once.
                if (!RegisterHotKey(handle, hotkeys.Count, (int)shortcut.Modifiers | 0x4000, KeyInterop.VirtualKeyFromKey(shortcut.Key)))
                    Say("Le raccourci " + shortcut + " est déjà pris par un autre programme.");
            }
        }

        private void UnregisterKeys()
        {
            // Ids run from 1 to the count, matching those given by RegisterKeys.
            for (int id = 1; id <= hotkeys.Count; id++) UnregisterHotKey(handle, id);
            hotkeys.Clear();
        }

        private IntPtr Hook(IntPtr window, int message, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const int HotKey = 0x0312;    // WM_HOTKEY
            int id = wParam.ToInt32();
            // Only WM_HOTKEY messages with an id this window registered are acted on; everything
            // else passes through unhandled.
            if (message == HotKey && id >= 1 && id <= hotkeys.Count)
            {
                Toggle(hotkeys[id - 1]);
                handled = true;
            }
            return IntPtr.Zero;
        }

        // ---- Spotify -------------------------------------------------------

        private void LoadLook()
        {
            // The list offers each preset name plus "Perso" for a custom look.
            LookBox.ItemsSource = SpotifyLook.Presets.Select(l => l.Name).Concat(new[] { "Perso" }).ToList();
            var look = SpotifyLook.Parse(settings.Get("spotify", null));
            // The saved look is matched to a preset by comparing their saved strings; with no
            // match it shows as "Perso".
            var preset = SpotifyLook.Presets.FirstOrDefault(p => p.Save() == look.Save());
            LookBox.SelectedItem = preset != null ? preset.Name : "Perso";
            // Setting SelectedItem may already fill the boxes through LookChosen; Fill here shows
            // the saved look in every case.
            Fill(look);
            ShowSpotify();
        }

        private void LookChosen(object sender, SelectionChangedEventArgs e)
        {
            var preset = SpotifyLook.Presets.FirstOrDefault(p => p.Name == (string)LookBox.SelectedItem);
            // "Perso" matches no preset, so the boxes stay as they are for editing.
            if (preset != null) Fill(preset);
        }

        private void Fill(SpotifyLook look)
        {
            BackBox.Text = look.Back;
            PanelBox.Text = look.Panel;
            AccentBox.Text = look.Accent;
            TextColorBox.Text = look.Text;
            AnimatedBox.IsChecked = look.Animated;
            RoundedBox.IsChecked = look.Rounded;
            GlassBox.IsChecked = look.Glass;
            GlowBox.IsChecked = look.Glow;
        }

        private void ShowSpotify()
        {
            // The status says whether the player is installed, then its version, whether the Voice
            // Lab skin is in place, and whether it is open.
            SpotifyStatus.Text = !SpotifyTheme.Installed ? "Spotify (version classique pour Windows) n'est pas installé sur ce PC."
                : "Spotify " + SpotifyTheme.Version + " : " + (SpotifyTheme.Applied ? "habillage Voice Lab en place" : "apparence d'origine")
                  + (SpotifyTheme.Running ? ", ouvert." : ", fermé.");
        }

        private async void ApplyLookClick(object sender, RoutedEventArgs e)
        {
            var look = new SpotifyLook
            {
                Back = BackBox.Text.Trim(), Panel = PanelBox.Text.Trim(), Accent = AccentBox.Text.Trim(), Text = TextColorBox.Text.Trim(),
                Animated = AnimatedBox.IsChecked == true, Rounded = RoundedBox.IsChecked == true,
                Glass = GlassBox.IsChecked == true, Glow = GlowBox.IsChecked == true,
            };
            // This finds the first of the four colours that IsColor rejects; if one is found,
            // nothing is saved or applied.
            string bad = new[] { look.Back, look.Panel, look.Accent, look.Text }.FirstOrDefault(c => !SpotifyTheme.IsColor(c));
            if (bad != null)
            {
                Say("« " + bad + " » n'est pas une couleur : écrivez-la comme #1F1D2B.");
                return;
            }
            // A look equal to a preset takes its name, otherwise "Perso", which is what LoadLook
            // shows next time.
            var preset = SpotifyLook.Presets.FirstOrDefault(p => p.Save() == look.Save());
            look.Name = preset != null ? preset.Name : "Perso";
            // The look is saved before applying, so it is kept even if applying fails.
            settings.Set("spotify", look.Save());
            await RunSpotify(() => SpotifyTheme.Apply(look), "L'habillage « " + look.Name + " » est en place.");
        }

        private async void RestoreLookClick(object sender, RoutedEventArgs e)
        {
            await RunSpotify(SpotifyTheme.Restore, "Spotify a retrouvé son apparence d'origine.");
        }

        /// <summary>Apply and Restore close and restart the player, so they run off the UI thread.</summary>
        private async Task RunSpotify(Action work, string done)
        {
            // Both buttons are disabled so apply and restore can't overlap. They are enabled again
            // after success or a caught failure, and the status is redrawn.
            ApplyButton.IsEnabled = RestoreButton.IsEnabled = false;
            Say("Spotify se ferme un instant…");
            try
            {
                await Task.Run(work);
                Say(done);
            }
            catch (Exception ex) when (ex is IOException || ex is InvalidOperationException || ex is InvalidDataException
                || ex is UnauthorizedAccessException || ex is System.ComponentModel.Win32Exception)
            {
                Say(ex.Message);
            }
            ApplyButton.IsEnabled = RestoreButton.IsEnabled = true;
            ShowSpotify();
        }

        // ---- Réglages ------------------------------------------------------

        private void LoadDevices()
        {
            // CableBox puts "Aucun" first, so its index is one more than the matching output
            // index.
            var inputs = AudioEngine.InputNames();
            var outputs = AudioEngine.OutputNames();
            MicBox.ItemsSource = inputs;
            HeadBox.ItemsSource = outputs;
            CableBox.ItemsSource = new[] { "Aucun" }.Concat(outputs).ToList();
            // A saved name missing from the list gives IndexOf -1, which Math.Max turns into the
            // first device. With an empty list, nothing is selected.
            if (inputs.Count > 0) MicBox.SelectedIndex = Math.Max(0, inputs.IndexOf(settings.Get("micro", "")));
            if (outputs.Count > 0) HeadBox.SelectedIndex = Math.Max(0, outputs.IndexOf(settings.Get("casque", "")));
            // For the cable, a missing name gives -1 + 1 = 0, which is "Aucun".
            CableBox.SelectedIndex = outputs.IndexOf(settings.Get("cable", "")) + 1;
            Device(MicBox, "micro", engine.OpenMic);
            Device(HeadBox, "casque", engine.OpenHeadphones);
            // Index 0 closes the broadcast output, and any other index i opens output i - 1; i = 2
            // opens the second output.
            Device(CableBox, "cable", i => { if (i == 0) engine.CloseBroadcast(); else engine.OpenBroadcast(i - 1); });
        }

        /// <summary>Opens the chosen device now and at each new choice, and keeps its name.</summary>
        private void Device(ComboBox box, string key, Action<int> open)
        {
            Action apply = () =>
            {
                // With nothing selected, nothing is opened or saved.
                if (box.SelectedIndex < 0) return;
                try
                {
                    open(box.SelectedIndex);
                    // The name is saved only after the device opened, so a device that fails to
                    // open is not remembered.
                    settings.Set(key, (string)box.SelectedItem);
                }
                catch (InvalidOperationException ex) { Say(ex.Message); }
            };
            // This runs once now for the saved choice, then again on each new selection.
            apply();
            box.SelectionChanged += (s, e) => apply();
        }

        private void SaveSettings()
        {
            // Fader values were already saved as they changed in Level. Here the voice, mode and
            // the two switches are written, then Save writes the file.
            settings.Set("voix", engine.Effects.Voice);
            settings.Set("mode", engine.Effects.Mode.ToString());
            settings.Set("entendre", engine.HearVoice ? 1 : 0);
            settings.Set("saturerSons", engine.SaturateSounds ? 1 : 0);
            settings.Save();
        }
    }
}
