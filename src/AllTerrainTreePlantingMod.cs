/*
 * Starts the mod and applies every Harmony patch in this assembly during EarlyInit. The
 * constructor and EarlyInit both record the live instance, so the static Config property can hand
 * its JSON config to the settings code. A static flag stops a second patching pass. A failed
 * attempt leaves the flag false, so a later EarlyInit can try again after the partial patches are
 * undone.
 */
using HarmonyLib;
using Mafi;
using Mafi.Collections;
using Mafi.Core.Mods;

namespace AllTerrainTreePlanting {
    public sealed class AllTerrainTreePlantingMod : DataOnlyMod {
        public const string HARMONY_ID = "com.seldabex.allterraintreeplanting";
        private static Harmony s_harmony;
        private static bool s_patched;
        private static AllTerrainTreePlantingMod s_instance;

        /// <summary>
        /// Returns null until an instance exists, in which case ModSettingsAccess falls back to its
        /// defaults.
        /// </summary>
        public static ModJsonConfig Config { get { return s_instance != null ? s_instance.JsonConfig : null; } }

        public AllTerrainTreePlantingMod(ModManifest manifest) : base(manifest) {
            s_instance = this;
            Log.Info("AllTerrainTreePlanting: constructed");
        }

        public override void RegisterPrototypes(ProtoRegistrator registrator) {
        }

        public override void EarlyInit(DependencyResolver resolver) {
            base.EarlyInit(resolver);
            s_instance = this;
            applyPatchesOnce();
        }

        private static void applyPatchesOnce() {
            if (s_patched) return;
            try {
                s_harmony = new Harmony(HARMONY_ID);
                s_harmony.PatchAll(typeof(AllTerrainTreePlantingMod).Assembly);
                // Set only after PatchAll returns, so an exception leaves it false and the next
                // call retries.
                s_patched = true;
                Log.Info("AllTerrainTreePlanting: Harmony patches applied.");
            } catch (System.Exception ex) {
                Log.Error("AllTerrainTreePlanting: failed to apply Harmony patches: " + ex);
                // Undo the patches applied before the failure, so the retry doesn't stack them.
                if (s_harmony != null) s_harmony.UnpatchAll(HARMONY_ID);
            }
        }

        public override void MigrateJsonConfig(VersionSlim savedVersion, Dict<string, object> savedValues) {
        }
    }
}
