// Stand-in for the game's core types, written from the mod's calls: the mod's base class, its JSON
// config, the log and tile coordinates.
using System;
using System.Collections.Generic;
using System.IO;
using Mafi.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Mafi {
    public static class Log {
        public static void Info(string message) { write("Info", message); }
        public static void Warning(string message) { write("Warning", message); }
        public static void Error(string message) { write("Error", message); }

        private static void write(string level, string message) {
            Console.WriteLine("[" + level + "] " + message);
        }
    }

    public struct Tile2i {
        public readonly int X;
        public readonly int Y;

        public Tile2i(int x, int y) {
            X = x;
            Y = y;
        }

        public Tile2iSlim AsSlim { get { return new Tile2iSlim((ushort)X, (ushort)Y); } }
    }

    public struct Tile2iSlim {
        public readonly ushort X;
        public readonly ushort Y;

        public Tile2iSlim(ushort x, ushort y) {
            X = x;
            Y = y;
        }
    }

    /// <summary>
    /// Hands a component a new instance of T; default holds none.
    /// </summary>
    public struct NewInstanceOf<T> where T : class {
        public readonly T Instance;

        public NewInstanceOf(T instance) {
            Instance = instance;
        }
    }

    public sealed class DependencyResolver { }

    public struct VersionSlim { }
}

namespace Mafi.Collections {
    public class Dict<TKey, TValue> : Dictionary<TKey, TValue> { }
}

namespace Mafi.Core.Mods {
    public sealed class ModManifest {
        /// <summary>
        /// The mod's own folder; its config file lives there.
        /// </summary>
        public readonly string RootDirPath;

        public ModManifest(string rootDirPath) {
            RootDirPath = rootDirPath;
        }
    }

    public sealed class ProtoRegistrator { }

    public abstract class DataOnlyMod {
        public const string CONFIG_FILE_NAME = "config.json";

        public ModJsonConfig JsonConfig { get; }

        protected DataOnlyMod(ModManifest manifest) {
            JsonConfig = new ModJsonConfig(Path.Combine(manifest.RootDirPath, CONFIG_FILE_NAME));
        }

        public abstract void RegisterPrototypes(ProtoRegistrator registrator);

        public virtual void EarlyInit(DependencyResolver resolver) { }

        public abstract void MigrateJsonConfig(VersionSlim savedVersion, Dict<string, object> savedValues);
    }

    /// <summary>
    /// The mod's settings in a JSON object file, read when the mod is constructed and written on
    /// every change.
    /// </summary>
    public sealed class ModJsonConfig {
        private readonly string m_path;
        private readonly JObject m_values = new JObject();

        public ModJsonConfig(string path) {
            m_path = path;
            if (!File.Exists(path)) return;
            try {
                m_values = JObject.Parse(File.ReadAllText(path));
            } catch (JsonException ex) {
                Log.Warning("Config " + path + " is not a JSON object, defaults are used: " + ex.Message);
            }
        }

        public bool GetBool(string key, bool fallback) {
            JToken value = m_values[key];
            return value != null && value.Type == JTokenType.Boolean ? (bool)value : fallback;
        }

        public int GetInt(string key, int fallback) {
            JToken value = m_values[key];
            return value != null && value.Type == JTokenType.Integer ? (int)value : fallback;
        }

        public bool TrySetValue(string key, object value, out string error) {
            try {
                m_values[key] = JToken.FromObject(value);
                Directory.CreateDirectory(Path.GetDirectoryName(m_path));
                File.WriteAllText(m_path, m_values.ToString());
                error = null;
                return true;
            } catch (Exception ex) {
                error = ex.Message;
                return false;
            }
        }
    }
}
