/*
 * Holds the launcher's process-wide settings in static state and mirrors them to a settings.json
 * file next to the executable. The static constructor builds the fixed build and mod catalogues,
 * picks a default game folder from the selected build, then overlays whatever the JSON file holds,
 * or creates the folder and writes a fresh file if none exists. Most mutators change the in-memory
 * state and call Save at once, so the file is rewritten in full on nearly every change. Save
 * serialises a ConfigData snapshot, and the constructor reads the same shape back.
 */
#nullable disable

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using BrasaRio;

namespace SettingsLauncher
{
    class Settings
    {
        private const string ConfigName = "settings.json";
        /// <summary>
        /// Built once in the static constructor; GetBuilds hands out copies of this list, never the
        /// list itself.
        /// </summary>
        private static readonly List<BrasaRio.BuildItem> BuildsList;
        /// <summary>
        /// Pristine catalogue of known mods with their default enabled flags; ModsList is cloned
        /// from it, so toggles never alter these defaults.
        /// </summary>
        private static readonly List<BrasaRio.ModItem> DefaultMods;
        /// <summary>
        /// Nickname history; kept ordered newest-first after loading, while AddNickname appends new
        /// entries at the end.
        /// </summary>
        private static List<Nickname> _nicknames;
        private static readonly string configPath;
        /// <summary>
        /// Re-reads custom_domain.txt on every access, so editing the file changes the base address
        /// without a restart.
        /// </summary>
        public static string url
        {
            get
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "custom_domain.txt");
                try
                {
                    if (File.Exists(path))
                    {
                        // Whitespace around the address is trimmed; a file that is empty or only
                        // whitespace falls through to the default address.
                        string custom = File.ReadAllText(path).Trim();
                        if (!string.IsNullOrEmpty(custom))
                            return custom;
                    }
                }
                catch { }
                // Also reached when the file is missing or cannot be read, because the empty catch
                // swallows read errors.
                return defaulturl;
            }
        }
        public static IReadOnlyList<BrasaRio.BuildItem> GetBuilds()
        {
            // ToList copies only the list, so callers get a stable snapshot, but the BuildItem
            // objects are still shared with BuildsList.
            return BuildsList.ToList().AsReadOnly();
        }
        /// <summary>
        /// Ensures the two manifests derived from the current url are present, then returns the
        /// live list itself. The additions are not saved here, and they join the saved list only
        /// when some other call runs Save.
        /// </summary>
        public static List<string> GetActiveManifests()
        {
            string cleoManifest = url + "/cleo-sf-manifest.json";
            string addonsManifest = url + "/addons-manifest.json";
            // Contains is an exact, case-sensitive string match, so a url differing only in case
            // or a trailing slash is added as a separate entry.
            if (!_activeManifests.Contains(cleoManifest))
                _activeManifests.Add(cleoManifest);
            if (!_activeManifests.Contains(addonsManifest))
                _activeManifests.Add(addonsManifest);
            return _activeManifests;
        }
        /// <summary>
        /// Adding a url that is already listed does nothing and skips the file write.
        /// </summary>
        public static void AddActiveManifest(string url)
        {
            if (!_activeManifests.Contains(url))
            {
                _activeManifests.Add(url);
                Save();
            }
        }
        /// <summary>
        /// Removing a url that is not listed is a no-op and skips the file write.
        /// </summary>
        public static void RemoveActiveManifest(string url)
        {
            if (_activeManifests.Contains(url))
            {
                _activeManifests.Remove(url);
                Save();
            }
        }
        public enum GameCheckType
        {
            None,
            Partial,
            Full
        }
        public static GameCheckType CheckGameType { get; private set; }
        public static string GameFolder { get; set; }
        public static short games = 1;
        public static string defaulturl = "http://203.0.113.10:8081";
        public static string OnlineServerUrl = "http://203.0.113.10:8082";
        public static string api1 = "203.0.113.20:7777";
        public static string api2 = "203.0.113.21:5555";
        public static string app_update = "vk.com/update_archive.zip";
        /// <summary>
        /// Initialised before the static constructor body runs; loading may later replace it with a
        /// de-duplicated copy from the file.
        /// </summary>
        private static List<string> _activeManifests = new List<string>();
        public enum ServerType
        {
            Classic,
            NewEra
        }
        /// <summary>
        /// Replaced in the static constructor by copies of DefaultMods; mod state is matched by
        /// Name everywhere, so names must stay unique.
        /// </summary>
        public static ObservableCollection<BrasaRio.ModItem> ModsList { get; set; } = new ObservableCollection<BrasaRio.ModItem>();
        public List<string> ActiveManifests { get; set; } = new List<string>();
        public static ServerType LastSelectedServer { get; private set; }
        /// <summary>
        /// Order matters here: defaults are set first, then the file overrides them one field at a
        /// time, so a missing or invalid field keeps its default.
        /// </summary>
        static Settings()
        {
            BuildsList = new List<BrasaRio.BuildItem>
    {
        new BrasaRio.BuildItem
        {
            IconPath = "Images/Builds/standard.png",
            Name = "Стандартная сборка",
            Description = "Рекомендуемая версия игры с оптимизированными настройками графики и стандартным набором модификаций. Подходит для большинства современных компьютеров.",
            IsEnabled = true
        },
        new BrasaRio.BuildItem
        {
            IconPath = "Images/Builds/lowpc.png",
            Name = "Сборка для маломощных компьютеров",
            Description = "Облегчённая версия игры со сниженными настройками графики, удалёнными ресурсоёмкими эффектами и упрощёнными текстурами. Подходит для устаревших и малопроизводительных компьютеров.",
            IsEnabled = false
        }
    };
            DefaultMods = new List<BrasaRio.ModItem>
    {
        new BrasaRio.ModItem
        {
            IconPath = "Images/Mods/autopass.png",
            Name = "Auto Password",
            Description = "Автоматически вводит пароль при входе в игру.",
            IsEnabled = true,
            FilePath = "moonloader/FastLogin.lua"
        },
        new BrasaRio.ModItem
        {
            IconPath = "/Images/Mods/fpslimit.png",
            Name = "Ограничитель частоты кадров",
            Description = "Мод, который добавляет возможность установки ограничений частоты кадров в зависимости от игровой ситуации. Активация сочетанием клавиш Alt + J или командой /gmenu",
            IsEnabled = false,
            FilePath = "moonloader/GAMETWEAKER.lua"
        },
        new BrasaRio.ModItem
        {
            IconPath = "/Images/Mods/fpsunlock.png",
            Name = "FPS Unlock",
            Description = "Мод для снятия ограничений частоты кадров.",
            IsEnabled = false,
            FilePath = "cleo/FPSUnlock.cs"
        },
        new BrasaRio.ModItem
        {
            IconPath = "/Images/Mods/chatmod.png",
            Name = "Custom Chat",
            Description = "Мод добавляет кастомизируемый чат.",
            IsEnabled = false,
            FilePath = "moonloader/Chat MImGui 7.0.lua"
        },
        new BrasaRio.ModItem
        {
            IconPath = "/Images/Mods/crashes.png",
            Name = "Crashes",
            Description = "Фикс-скрипт для GTA: SA, который исправляет баги прошлых версий, устраняет проблемы с потерей здоровья, совместимостью с SkyGFX и помогает повысить стабильность и FPS игры.",
            IsEnabled = false,
            FilePath = "crashes.asi"
        },
        new BrasaRio.ModItem
        {
            IconPath = "/Images/Mods/firefps.png",
            Name = "FPS up pack",
            Description = "Набор дополнений для увеличения частоты кадров.",
            IsEnabled = false,
            FilePath = "cleo/FPS.cs"
        },
        new BrasaRio.ModItem
        {
            IconPath = "/Images/Mods/memoryunlock.png",
            Name = "Memory full",
            Description = "Снимает ограничение максимально используемой памяти.",
            IsEnabled = false,
            FilePath = "cleo/memory_full.cs"
        },
        new BrasaRio.ModItem
        {
            IconPath = "/Images/Mods/RefreshRateFix.png",
            Name = "RefreshRateFix",
            Description = "Позволяет изменить частоту обновления изображения на экране и установить её такой, какая она у Вас на мониторе.",
            IsEnabled = false,
            FilePath = "RefreshRateFixByModAuthor.ASI"
        },
        new BrasaRio.ModItem
        {
            IconPath = "/Images/Mods/weatherset.png",
            Name = "Погода и время",
            Description = "Позволяет локально изменять текущее время суток и погоду (использование /st и /sw).",
            IsEnabled = false,
            FilePath = "moonloader/setWeather.lua"
        },
        new BrasaRio.ModItem
        {
            IconPath = "/Images/Mods/aseY.png",
            Name = "Y-axis sensitivity fix",
            Description = "ASI-плагин, исправляющий ошибку в настройке чувствительности мыши в оси Y.",
            IsEnabled = false,
            FilePath = "Y-Axis_Sensitivity_Fix.asi"
        },
        new BrasaRio.ModItem
        {
            IconPath = "/Images/Mods/gamma.png",
            Name = "NOPGamma",
            Description = "Теперь игра не будет очень яркой, и яркость будет такой-же как на скринах и видео.\r\nДелает NOP для функции установки яркости.",
            IsEnabled = false,
            FilePath = "NOPGamma.asi"
        },
        new BrasaRio.ModItem
        {
            IconPath = "/Images/Mods/mousefix.png",
            Name = "Mouse Fix",
            Description = "Фикс, решающий проблемы с мышкой в игре. Наверное, многие сталкивались с тем, что в игре не работала мышка. С этим фиксом данная проблема исчезает.",
            IsEnabled = false,
            FilePath = "mousefix.asi"
        },
        new BrasaRio.ModItem
        {
            IconPath = "/Images/Mods/windfix.png",
            Name = "Wind Fix",
            Description = "Мод, который отключает звуки ветра.",
            IsEnabled = false,
            FilePath = "modloader/No wind/audio/GENRL/Bank_053/sound_031.wav"
        },
        new BrasaRio.ModItem
        {
            IconPath = "/Images/Mods/aerofix.png",
            Name = "Aero Fix",
            Description = "Небольшой скрипт, который на Windows Vista и 7 сохраняет включённый Aero и нормальное разрешение экрана, убирая проблемы с отключением визуальных эффектов при запуске игры.",
            IsEnabled = false,
            FilePath = "aerofix.asi"
        },
        new BrasaRio.ModItem
        {
            IconPath = "/Images/Mods/fastbag.png",
            Name = "Быстрый рюкзак",
            Description = "Мод, который позволяет доставать оружие из рюкзака по горячим клавишам F2 и F3.",
            IsEnabled = false,
            FilePath = "moonloader/GetWeaponFromBag.lua"
        },
        new BrasaRio.ModItem
        {
            IconPath = "/Images/Mods/transparent.png",
            Name = "Прозрачное меню паузы",
            Description = "Мод, который убирает черный фон в меню паузы (Esc).",
            IsEnabled = false,
            FilePath = "cleo/Transparent Menu.cs"
        },
    };
            _nicknames = new List<Nickname>();
            configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigName);
            // Each mod is copied into a new object so that enabling one in ModsList leaves the
            // matching DefaultMods entry unchanged.
            ModsList = new ObservableCollection<BrasaRio.ModItem>(
        DefaultMods.Select(dm => new BrasaRio.ModItem
        {
            IconPath = dm.IconPath,
            Name = dm.Name,
            Description = dm.Description,
            IsEnabled = dm.IsEnabled,
            FilePath = dm.FilePath
        }));
            // The standard folder is used for any SelectedBuild value other than the three checked
            // below, including an empty or unknown one.
            GameFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin", "GtaSA");
            var selectedBuild = BrasaRio.Properties.Settings.Default.SelectedBuild;
            if (selectedBuild == "Low")
            {
                GameFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin", "GtaSALow");
            }
            else if (selectedBuild == "LowW")
            {
                GameFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin", "GtaSALowWinter");
            }
            else if (selectedBuild == "StandartW")
            {
                GameFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin", "GtaSAWinter");
            }
            // Defaults used when there is no file, or when the file lacks or has invalid values
            // for these fields.
            CheckGameType = GameCheckType.Partial;
            LastSelectedServer = ServerType.Classic;
            // If reading or parsing throws part-way through, the empty catch keeps every value
            // applied so far and defaults for the rest, and no error is reported.
            if (File.Exists(configPath))
            {
                try
                {
                    var json = File.ReadAllText(configPath);
                    var loaded = JsonSerializer.Deserialize<ConfigData>(json);
                    // A saved folder is accepted only if it still exists on disk; otherwise the
                    // build-specific default is created and used, but the file is not rewritten
                    // here.
                    if (!string.IsNullOrWhiteSpace(loaded?.GameFolder) &&
                        Directory.Exists(loaded.GameFolder))
                    {
                        GameFolder = loaded.GameFolder;
                    }
                    else
                    {
                        Directory.CreateDirectory(GameFolder);
                    }
                    // Enum.TryParse accepts the names written by Save; an unrecognised value
                    // leaves the default in place.
                    if (!string.IsNullOrWhiteSpace(loaded?.CheckGameType) &&
                        Enum.TryParse<GameCheckType>(loaded.CheckGameType, out var loadedType))
                    {
                        CheckGameType = loadedType;
                    }
                    if (!string.IsNullOrWhiteSpace(loaded?.LastSelectedServer) &&
                        Enum.TryParse<ServerType>(loaded.LastSelectedServer, out var serverType))
                    {
                        LastSelectedServer = serverType;
                    }
                    if (loaded?.ActiveManifests != null)
                    {
                        // Distinct drops exact duplicate urls that may have been written to the
                        // file.
                        _activeManifests = loaded.ActiveManifests.Distinct().ToList();
                    }
                    if (loaded?.Nicknames != null)
                    {
                        // Sorted by id descending so the most recently added nickname comes first,
                        // matching GetNicknames.
                        _nicknames = loaded.Nicknames.OrderByDescending(n => n.id).ToList();
                    }
                    if (loaded?.Mods != null)
                    {
                        // Only mods that exist in the catalogue take their saved flag; saved names
                        // unknown to the catalogue are ignored, and new catalogue mods keep their
                        // defaults.
                        foreach (var saved in loaded.Mods)
                        {
                            var mod = ModsList.FirstOrDefault(m => m.Name == saved.Name);
                            if (mod != null)
                            {
                                mod.IsEnabled = saved.IsEnabled;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                // First run with no file: create the default game folder and write a settings file
                // from the defaults.
                Directory.CreateDirectory(GameFolder);
                Save();
            }
        }
        public static void SetLastSelectedServer(ServerType serverType)
        {
            LastSelectedServer = serverType;
            Save();
        }
        public static IReadOnlyList<BrasaRio.ModItem> GetMods()
        {
            return ModsList.ToList().AsReadOnly();
        }
        /// <summary>
        /// Name matching is exact and case-sensitive; an unknown name changes nothing and skips the
        /// save.
        /// </summary>
        public static void SetModState(string modName, bool isEnabled)
        {
            var mod = ModsList.FirstOrDefault(m => m.Name == modName);
            if (mod != null)
            {
                mod.IsEnabled = isEnabled;
                Save();
            }
        }
        public static ServerType GetLastSelectedServer()
        {
            return LastSelectedServer;
        }
        /// <summary>
        /// Names are unique regardless of case: adding "Player" when "player" exists leaves the
        /// list unchanged, but the file is still rewritten.
        /// </summary>
        public static void AddNickname(string nick)
        {
            if (string.IsNullOrWhiteSpace(nick))
                return;
            var existing = _nicknames.FirstOrDefault(n => n.Name.Equals(nick, StringComparison.OrdinalIgnoreCase));
            if (existing != null)
            {
                Save();
                return;
            }
            // New id is one more than the current maximum, not the count: with ids 3 and 7 the
            // next is 8; an empty list starts at 1. Removed ids are never reused while a higher
            // one remains.
            int newId = _nicknames.Any() ? _nicknames.Max(n => n.id) + 1 : 1;
            _nicknames.Add(new Nickname { id = newId, Name = nick });
            Save();
        }
        public static void RemoveNickname(string nick)
        {
            if (string.IsNullOrWhiteSpace(nick))
                return;
            // Removes every case-insensitive match and saves even when nothing was removed.
            _nicknames.RemoveAll(n => n.Name.Equals(nick, StringComparison.OrdinalIgnoreCase));
            Save();
        }
        public static List<Nickname> GetNicknames()
        {
            // Returns a new sorted list, so callers cannot reorder or edit the stored list through
            // it, though the Nickname objects are shared.
            return _nicknames.OrderByDescending(n => n.id).ToList();
        }
        public static string GetLastUsedNickname()
        {
            // Returns the first flagged entry's name, or an empty string when none is flagged or
            // the list is empty.
            return _nicknames.FirstOrDefault(n => n.LastUsed)?.Name ?? string.Empty;
        }
        /// <summary>
        /// A blank path is ignored; otherwise the folder is created if missing before it is saved.
        /// The path is not checked for validity, so a bad path makes CreateDirectory throw before
        /// Save runs.
        /// </summary>
        public static void SetGameFolder(string fullPath)
        {
            if (string.IsNullOrWhiteSpace(fullPath)) return;
            GameFolder = fullPath;
            Directory.CreateDirectory(GameFolder);
            Save();
        }
        public static void SetCheckGameType(GameCheckType type)
        {
            CheckGameType = type;
            Save();
        }
        /// <summary>
        /// Renames are refused when the new name matches any entry, case-insensitively, including
        /// the one being renamed: "bob" to "Bob" is rejected because "bob" already matches. An
        /// unknown old name also leaves everything unchanged.
        /// </summary>
        public static void UpdateNickname(string oldNickname, string newNickname)
        {
            if (string.IsNullOrWhiteSpace(oldNickname) || string.IsNullOrWhiteSpace(newNickname))
                return;
            var nicknameToUpdate = _nicknames.FirstOrDefault(n => n.Name.Equals(oldNickname, StringComparison.OrdinalIgnoreCase));
            if (nicknameToUpdate != null)
            {
                if (_nicknames.Any(n => n.Name.Equals(newNickname, StringComparison.OrdinalIgnoreCase)))
                    return;
                nicknameToUpdate.Name = newNickname;
                Save();
            }
        }
        /// <summary>
        /// Rewrites the flag on every entry: matching names become true and all others false. A
        /// name that matches nothing clears every flag and still saves.
        /// </summary>
        public static void SetLastUsedNickname(string nickname)
        {
            if (string.IsNullOrWhiteSpace(nickname))
                return;
            foreach (var n in _nicknames)
            {
                n.LastUsed = n.Name.Equals(nickname, StringComparison.OrdinalIgnoreCase);
            }
            Save();
        }
        public static GameCheckType GetCheckGameType()
        {
            return CheckGameType;
        }
        /// <summary>
        /// Writes the whole state each time. A failed write is only logged to the console, so
        /// in-memory changes stay but may be lost on the next start.
        /// </summary>
        public static void Save()
        {
            // Enums are stored by name so the static constructor can read them back with
            // Enum.TryParse; mods are reduced to Name and IsEnabled.
            var data = new ConfigData
            {
                GameFolder = GameFolder,
                CheckGameType = CheckGameType.ToString(),
                LastSelectedServer = LastSelectedServer.ToString(),
                Nicknames = _nicknames,
                ActiveManifests = _activeManifests,
                Mods = ModsList.Select(m => new SavedModState
                {
                    Name = m.Name,
                    IsEnabled = m.IsEnabled
                }).ToList()
            };
            try
            {
                var json = JsonSerializer.Serialize(data, new JsonSerializerOptions
                {
                    WriteIndented = true
                });
                File.WriteAllText(configPath, json);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[ERROR] Не удалось сохранить настройки: {ex.Message}");
            }
        }
        /// <summary>
        /// Both values must be non-blank, and the nickname must already exist (case-insensitive),
        /// or nothing is changed or saved.
        /// </summary>
        public static void UpdateNicknamePassword(string nickname, string password)
        {
            if (string.IsNullOrWhiteSpace(nickname) || string.IsNullOrWhiteSpace(password))
                return;
            var nicknameToUpdate = _nicknames.FirstOrDefault(n => n.Name.Equals(nickname, StringComparison.OrdinalIgnoreCase));
            if (nicknameToUpdate != null)
            {
                nicknameToUpdate.SetPassword(password);
                Save();
            }
        }
        /// <summary>
        /// Shape of settings.json, shared by Save and the static constructor. Any property missing
        /// from the file deserialises as null, which the loader treats as "keep the default".
        /// </summary>
        private class ConfigData
        {
            public string GameFolder { get; set; }
            public string CheckGameType { get; set; }
            public string LastSelectedServer { get; set; }
            public List<Nickname> Nicknames { get; set; }
            public List<SavedModState> Mods { get; set; }
            public List<string> ActiveManifests { get; set; } = new List<string>();
        }
        public class ManifestEntry
        {
            public string Url { get; set; }
            public string Text { get; set; }
            public bool IsEnabled { get; set; }
        }
        /// <summary>
        /// Per-mod record saved to the file; it is linked back to catalogue entries by Name alone.
        /// </summary>
        public class SavedModState
        {
            public string Name { get; set; }
            public bool IsEnabled { get; set; }
        }
    }
}
