/*
 * Loads the launcher settings from userdata/launcher.json, or starts new ones with the system
 * language. It builds the single native engine entry, translates the window's French keys and
 * shows the state of the game, the title update and the DLC. Button handlers open a file or folder
 * dialog and pass the work to Run. Run executes the job on a pool thread, reports progress through
 * the Dispatcher and lets Esc cancel through the shared _cancel source; only one job runs at a
 * time. OnPlay checks the engine, the game and the 1.04 update before it starts the process. At
 * startup the window also clears update leftovers, reports a failed update, may propose a preset
 * for this machine and may look for a release, which OnUpdate stages before the launcher shuts
 * down.
 */
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;

namespace Launcher;

/// <summary>
/// The launcher's one window: it creates the game, DLC and settings classes over the launcher's
/// own folder and starts each job from its button. Texts are French keys translated by Loc.
/// </summary>
public partial class MainWindow : Window
{
    /// <summary>
    /// Every path the launcher uses is built from the folder of its own executable: game files,
    /// userdata and the engine exe.
    /// </summary>
    static readonly string Root = AppContext.BaseDirectory;
    static readonly string SettingsFile = Path.Combine(Root, "userdata", "launcher.json");

    /// <summary>
    /// GameSetup works over Root itself, while DlcStore only sees the userdata folder.
    /// </summary>
    readonly GameSetup _setup = new(Root);
    readonly DlcStore _dlc = new(Path.Combine(Root, "userdata"));
    readonly LauncherSettings _settings;
    /// <summary>
    /// Holds one entry; Selected finds the current one by matching its Id against the settings'
    /// Engine string.
    /// </summary>
    readonly Engine[] _engines;
    Profile? _profile;
    ReleaseInfo? _release;
    /// <summary>
    /// The last process OnPlay started; OnUpdate refuses to run while it has not exited.
    /// </summary>
    Process? _game;
    /// <summary>
    /// Non-null only while a Run job is in progress, so it is both what Esc cancels and the guard
    /// that keeps a second job from starting.
    /// </summary>
    CancellationTokenSource? _cancel;

    public MainWindow()
    {
        // Must come first, because every later step reads or writes named controls and the XAML
        // Title.
        InitializeComponent();
        // userdata survives updates, so the settings saved there do too.
        _settings = File.Exists(SettingsFile)
            ? JsonSerializer.Deserialize<LauncherSettings>(File.ReadAllText(SettingsFile))!
            : new LauncherSettings { Language = Loc.FromSystem() };
        // OnPlay refuses to start when this exe is missing under Root.
        _engines =
        [
            new Engine("native", T("NATIF · VULKAN"), Path.Combine(Root, Updater.NativeExe), true,
                T("Rendu natif Vulkan : le plus rapide (recommandé). Les vidéos plein écran sont un peu saccadées.")),
        ];
        // The window Title is neither a Button nor a TextBlock, so Translate would skip it; it is
        // translated here on its own.
        Title = T(Title);
        // Runs once; a second pass would hand already translated text back to T as a key.
        Translate(this);
        ShowEngine();
        RefreshStatus();
        RefreshDlc();

        // Removes .old files left by an earlier update, in Root and in subfolders such as plume,
        // but not under game.
        Updater.CleanOld(Root);
        // The file is shown once and then deleted, so the failure is reported on the next start
        // only.
        var error = Path.Combine(Root, "userdata", "update_error.txt");
        if (File.Exists(error))
        {
            Say(string.Format(T("La dernière mise à jour a échoué et a été annulée : {0}"), File.ReadAllText(error).Trim()));
            File.Delete(error);
        }

        // Runs before the update check so the preset panel is filled from the settings as loaded.
        ProposePreset();
        if (_settings.CheckUpdates)
        {
            // Not awaited; CheckUpdates catches its own exceptions and shows them in the window.
            _ = CheckUpdates();
        }
    }

    /// <summary>
    /// Every visible text goes through here; a key with no translation comes back unchanged, as
    /// LocTests shows with "Pas de ligne".
    /// </summary>
    string T(string fr) => Loc.T(fr, _settings.Language);

    /// <summary>The engine that JOUER starts, chosen by the settings' Id.</summary>
    Engine? Selected => _engines.FirstOrDefault(e => e.Id == _settings.Engine);

    /// <summary>
    /// There is a single message line, so each call replaces the previous message.
    /// </summary>
    void Say(string text) => Message.Text = text;

    /// <summary>The window's buttons and headings hold their French key until this runs.</summary>
    void Translate(DependencyObject node)
    {
        // Only buttons whose Content is a plain string are translated; any other content is left
        // as it is.
        if (node is Button { Content: string key } button) button.Content = T(key);
        // Empty TextBlocks are skipped, so nothing tries to look up an empty key.
        if (node is TextBlock { Text.Length: > 0 } text) text.Text = T(text.Text);
        // Walks the logical tree depth first and changes the texts in place.
        foreach (var child in LogicalTreeHelper.GetChildren(node).OfType<DependencyObject>()) Translate(child);
    }

    void Save()
    {
        // Creates userdata the first time settings are saved.
        Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile)!);
        File.WriteAllText(SettingsFile, JsonSerializer.Serialize(_settings));
    }

    /// <summary>
    /// Closing the box counts as No, because only MessageBoxResult.Yes returns true.
    /// </summary>
    bool Ask(string question) =>
        MessageBox.Show(this, question, Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;

    void RefreshStatus()
    {
        GameState.Text = T(_setup.HasGame ? "INSTALLÉ" : "À FAIRE");
        // Any state other than Ok or Wrong, which is Missing, shows ABSENT.
        UpdateState.Text = T(_setup.CheckUpdate() switch
        {
            GameSetup.UpdateState.Ok => "1.04 INSTALLÉ",
            GameSetup.UpdateState.Wrong => "MAUVAISE VERSION",
            _ => "ABSENT",
        });
    }

    /// <summary>
    /// The tooltip is cleared when the settings name an engine Id that _engines does not hold.
    /// </summary>
    void ShowEngine() =>
        PlayButton.ToolTip = Selected is { } engine ? $"{T("MOTEUR")} : {engine.Name}\n{engine.Info}" : null;

    void RefreshDlc()
    {
        DlcList.Items.Clear();
        foreach (var dlc in _dlc.List())
        {
            // Shifting right by 20 gives whole MiB, rounded down: 5000 bytes shows 0 and 3,145,728
            // bytes shows 3.
            var size = string.Format(T("{0} Mo installés. Entrée pour retirer ce DLC."), dlc.SizeBytes >> 20);
            // Tag keeps the InstalledDlc so OnDlcKey can get it back from the selected item.
            DlcList.Items.Add(new ListBoxItem { Content = $"{dlc.DisplayName}  ·  {size}", Tag = dlc });
        }
        if (DlcList.Items.Count == 0)
        {
            // This placeholder is a plain string with no Tag, so OnDlcKey ignores it.
            DlcList.Items.Add(T("Aucun DLC installé pour l'instant."));
        }
    }

    /// <summary>
    /// Runs one job off the UI thread with its progress in the message line; Esc cancels the jobs
    /// that take the token. The job returns the message to show when it is done.
    /// </summary>
    async Task<bool> Run(string label, Func<Action<long, long>, CancellationToken, string> job)
    {
        // A second request made while a job runs returns false at once and shows no message.
        if (_cancel is not null) return false;
        _cancel = new CancellationTokenSource();
        var cancel = _cancel.Token;
        // The job calls this from its worker thread; Invoke blocks the worker until the UI shows
        // the percentage. With done 512 and total 2048 it shows 25%; a total of 0 shows 0% and
        // avoids dividing by zero.
        void Progress(long done, long total) => Dispatcher.Invoke(() =>
            Say(string.Format(T("{0} : {1}%  (Échap pour annuler)"), label, total > 0 ? done * 100 / total : 0)));
        try
        {
            // Called on the UI thread, so "label : 0%" shows at once, before the worker starts.
            Progress(0, 0);
            // The await resumes on the UI thread, so the returned message can be set directly.
            Say(await Task.Run(() => job(Progress, cancel)));
            return true;
        }
        catch (OperationCanceledException)
        {
            Say(T("Annulé."));
        }
        catch (Exception ex)
        {
            // The exception text also goes through T, so French-key messages thrown by GameSetup
            // are translated and other messages stay as they are.
            Say(string.Format(T("Erreur : {0}"), T(ex.Message)));
        }
        finally
        {
            // Cleared whatever the outcome so the next job can start; the status is refreshed
            // after success, cancellation or error alike.
            _cancel = null;
            RefreshStatus();
        }
        return false;
    }

    void OnKey(object sender, KeyEventArgs e)
    {
        // Does nothing when no job runs; jobs that ignore their token keep running.
        if (e.Key == Key.Escape) _cancel?.Cancel();
    }

    async void OnIso(object sender, RoutedEventArgs e)
    {
        var dialog = new OpenFileDialog
        {
            Title = T("Choisis l'image disque de WWE 2K17"),
            Filter = $"{T("Image disque Xbox 360")} (*.iso)|*.iso|{T("Tous les fichiers")} (*.*)|*.*",
        };
        if (dialog.ShowDialog(this) != true) return;
        // The result is not used; the message line already tells the outcome.
        await Run(T("Extraction du disque"), (progress, cancel) =>
        {
            _setup.InstallIso(dialog.FileName, progress, cancel);
            return T("Jeu installé dans game\\. Ajoute maintenant le Title Update 1.04.");
        });
    }

    async void OnFolder(object sender, RoutedEventArgs e)
    {
        // The overwrite question is asked only when a game is already installed.
        if (_setup.HasGame && !Ask(T("Le dossier game\\ contient déjà un jeu. Les fichiers identiques seront remplacés. Continuer ?"))) return;
        var dialog = new OpenFolderDialog { Title = T("Choisis le dossier du disque extrait (celui qui contient default.xex)") };
        if (dialog.ShowDialog(this) != true) return;
        await Run(T("Copie du jeu"), (progress, cancel) =>
        {
            _setup.InstallFolder(dialog.FolderName, progress, cancel);
            return T("Jeu copié dans game\\.");
        });
    }

    async void OnTitleUpdate(object sender, RoutedEventArgs e)
    {
        var dialog = new OpenFileDialog { Title = T("Choisis le Title Update 1.04 (tu00000001_00000000)") };
        if (dialog.ShowDialog(this) != true) return;
        // This job ignores the token, so Esc does not stop it. The message shows the string that
        // InstallTitleUpdate returns, which GameSetupTests expects to be the package's display
        // name.
        await Run(T("Installation du Title Update"), (progress, _) =>
            string.Format(T("Title Update installé ({0})."), _setup.InstallTitleUpdate(dialog.FileName, progress)));
    }

    async void OnDlcFiles(object sender, RoutedEventArgs e)
    {
        var dialog = new OpenFileDialog { Title = T("Choisis les paquets DLC de WWE 2K17"), Multiselect = true };
        // ShowDialog returns bool?, so a closed or cancelled dialog is not taken as true.
        if (dialog.ShowDialog(this) == true) await InstallDlc(dialog.FileNames);
    }

    async void OnDlcFolder(object sender, RoutedEventArgs e)
    {
        var dialog = new OpenFolderDialog { Title = T("Choisis le dossier qui contient les DLC") };
        if (dialog.ShowDialog(this) != true) return;
        // DLC packages are files without an extension.
        var files = Directory.GetFiles(dialog.FolderName, "*", SearchOption.AllDirectories)
            .Where(f => Path.GetExtension(f).Length == 0).ToArray();
        // The empty case is reported here, because Run never starts for it.
        if (files.Length == 0) Say(T("Aucun paquet DLC trouvé dans ce dossier."));
        else await InstallDlc(files);
    }

    async Task InstallDlc(string[] files)
    {
        // The token is ignored here too; every chosen file is tried.
        await Run(string.Format(T("Installation de {0} DLC"), files.Length), (progress, _) =>
        {
            // Refused packages come back as results with Ok false rather than as exceptions. With
            // three files and one refused, the message reads "2 DLC installé(s). Problème : file —
            // reason".
            var results = files.Select(f => _dlc.Install(f, progress)).ToList();
            return string.Format(T("{0} DLC installé(s)."), results.Count(r => r.Ok)) + string.Concat(results
                .Where(r => !r.Ok).Select(r => string.Format(T(" Problème : {0}"), $"{r.File} — {T(r.Message)}")));
        });
        // Refreshes after Run whatever its outcome, so partly finished installs also appear in the
        // list.
        RefreshDlc();
    }

    void OnDlcKey(object sender, KeyEventArgs e)
    {
        // Only Enter on a real DLC entry acts; the placeholder and empty selections fall through.
        if (e.Key != Key.Enter || DlcList.SelectedItem is not ListBoxItem { Tag: DlcStore.InstalledDlc dlc }) return;
        if (!Ask(string.Format(T("Retirer « {0} » ?"), dlc.DisplayName))) return;
        try
        {
            // Removes by the package's folder name. DlcStoreTests shows that a name such as ".."
            // throws ArgumentException, which the catch below reports.
            _dlc.Remove(dlc.Name);
            Say(T("DLC retiré."));
        }
        catch (Exception ex)
        {
            Say(string.Format(T("Impossible de retirer ce DLC : {0}"), T(ex.Message)));
        }
        RefreshDlc();
    }

    void OnPlay(object sender, RoutedEventArgs e)
    {
        var engine = Selected;
        // The checks run in order and the first failure wins: engine exe, then the game, then the
        // title update state. Each problem is a French key translated when it is shown.
        var problem = engine is null || !File.Exists(engine.Exe) ? "Le moteur n'est pas compilé : lance tools\\build.ps1."
            : !_setup.HasGame ? "Le jeu n'est pas installé : va dans FICHIERS DU JEU."
            : _setup.CheckUpdate() switch
            {
                GameSetup.UpdateState.Missing => "Il manque le Title Update 1.04 : va dans FICHIERS DU JEU.",
                GameSetup.UpdateState.Wrong => "Ce n'est pas le Title Update 1.04 : le moteur est fait pour la 1.04, réinstalle-la dans FICHIERS DU JEU.",
                _ => null,
            };
        if (problem is not null)
        {
            Say(T(problem));
            return;
        }

        try
        {
            // The settings' Extra string is passed as the command line. The working directory is
            // Root so that relative paths resolve from the launcher folder.
            var game = Process.Start(new ProcessStartInfo(engine!.Exe, _settings.Extra) { WorkingDirectory = Root })!;
            var started = DateTime.Now;
            // Without this, Exited is never raised.
            game.EnableRaisingEvents = true;
            // Exited is raised on a pool thread, so the message is posted back to the UI thread.
            game.Exited += (_, _) => Dispatcher.BeginInvoke(() =>
            {
                // Wall-clock run time: 1 hour 5 minutes 3 seconds reads "1:05:03".
                var ran = (DateTime.Now - started).ToString(@"h\:mm\:ss");
                Say(game.ExitCode == 0
                    ? string.Format(T("Jeu fermé normalement ({0})."), ran)
                    : string.Format(T("Le jeu s'est arrêté (code {0}) après {1}. Va dans DIAGNOSTIC pour copier un rapport ou ouvrir le journal."), game.ExitCode, ran));
            });
            // Replaced on each launch; only the latest process is checked before an update.
            _game = game;
            Say(string.Format(T("Jeu lancé (PID {0}). Bon match !"), game.Id));
        }
        catch (Exception ex)
        {
            Say(string.Format(T("Impossible de lancer le jeu : {0}"), ex.Message));
        }
    }

    /// <summary>Proposes the preset that MachineProfile picks for this machine, unless the settings already hold it.</summary>
    void ProposePreset()
    {
        // Stays empty when the WMI query fails, and MachineProfile then classifies an empty name.
        var gpu = "";
        try
        {
            // Several adapters: the one with the most memory is the one the game runs on.
            using var adapters = new ManagementObjectSearcher("SELECT Name FROM Win32_VideoController");
            // Adapters are ranked by the memory that VideoMemoryMb derives from each name; with no
            // adapters FirstOrDefault gives null, which becomes "".
            gpu = adapters.Get().Cast<ManagementObject>().Select(a => a["Name"] as string ?? "")
                .OrderByDescending(MachineProfile.VideoMemoryMb).FirstOrDefault() ?? "";
        }
        catch (ManagementException)
        {
        }

        // RAM is passed in GiB: 17,179,869,184 available bytes gives 16.0. Choose may return null,
        // and then no preset is offered.
        _profile = MachineProfile.Choose(new MachineInfo(MachineProfile.IsDeckName(gpu), MachineProfile.IsWine(), gpu,
            MachineProfile.IsIntegrated(gpu), MachineProfile.VideoMemoryMb(gpu), Environment.ProcessorCount,
            GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024.0 * 1024 * 1024)));
        // Nothing is proposed when there is no profile or when the settings already use the native
        // engine with the same fullscreen and internal resolution.
        if (_profile is null || (_settings.Engine == "native" && _settings.Fullscreen == _profile.Fullscreen &&
                                 _settings.Internal == _profile.Internal)) return;

        var lines = new List<string>
        {
            T(_profile.Kind == "deck" ? "Cela ressemble à un Steam Deck." : "Cela ressemble à un petit PC (carte graphique intégrée ou peu de mémoire)."),
            T("Réglages proposés :"),
            "• " + T("Rendu natif Vulkan"),
        };
        // The fullscreen line appears only when the profile asks for fullscreen.
        if (_profile.Fullscreen) lines.Add("• " + T("Plein écran"));
        lines.Add("• " + string.Format(T("Rendu interne {0}p"), _profile.Internal));
        PresetText.Text = string.Join("\n", lines);
        // The panel stays visible until OnApplyPreset or OnSkipPreset hides it.
        PresetPanel.Visibility = Visibility.Visible;
    }

    void OnApplyPreset(object sender, RoutedEventArgs e)
    {
        _settings.Engine = "native";
        // The panel holding this button is made visible only after ProposePreset has set a
        // non-null _profile.
        _settings.Fullscreen = _profile!.Fullscreen;
        _settings.Internal = _profile.Internal;
        // Saved at once, so the preset is not proposed again on the next start.
        Save();
        PresetPanel.Visibility = Visibility.Collapsed;
        ShowEngine();
    }

    /// <summary>
    /// Nothing is saved, so the same preset is proposed again at the next start.
    /// </summary>
    void OnSkipPreset(object sender, RoutedEventArgs e) => PresetPanel.Visibility = Visibility.Collapsed;

    void ShowUpdate(string state) => UpdateButton.Content = $"{T("MISE À JOUR")} : {state}";

    async Task CheckUpdates()
    {
        ShowUpdate(T("VÉRIFICATION…"));
        try
        {
            // CheckAsync returns null when no newer release exists; UpdaterTests shows that the
            // current version, drafts and prereleases are skipped. A bad tag or an asset that is
            // not a zip throws InvalidDataException and lands in the catch.
            _release = await Updater.CheckAsync();
            ShowUpdate(_release is null ? T("À JOUR") : string.Format(T("{0} DISPONIBLE"), _release.Version));
        }
        catch (Exception ex)
        {
            ShowUpdate(T("ÉCHEC"));
            Say(string.Format(T("Impossible de vérifier les mises à jour : {0}"), T(ex.Message)));
        }
    }

    async void OnUpdate(object sender, RoutedEventArgs e)
    {
        // With no known release, the button checks again instead of downloading.
        if (_release is not { } release)
        {
            await CheckUpdates();
            return;
        }
        // Proceeds when no game was started or the last one has exited.
        if (_game is { HasExited: false })
        {
            Say(T("Ferme le jeu avant de mettre à jour."));
            return;
        }
        // The script that DownloadAndStage starts swaps the files once this process has exited.
        if (await Run(string.Format(T("Téléchargement de la mise à jour {0}"), release.Version), (progress, cancel) =>
            {
                Updater.DownloadAndStage(Root, release, progress, cancel);
                return T("Mise à jour prête : le launcher redémarre.");
            }))
        {
            Application.Current.Shutdown();
        }
    }

    void OnQuit(object sender, RoutedEventArgs e) => Close();
}
