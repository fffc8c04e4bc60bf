/*
 * Finds the nearest Revit level strictly above or below a given elevation. It prefers levels
 * enabled in the project settings and falls back to all levels when no enabled level qualifies.
 * Both lookups share lazily built caches: the level set and two lists sorted by elevation. These
 * are filled on first use and kept for the helper's lifetime, so later changes to levels or to the
 * enabled set are not seen.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Revit.Utilities;

namespace MelleVik.MepSystems {
    public class LevelHelper {
        private Document document;
        private IEnumerable<Level> levels;
        private List<Level> orderedEnabledLevels;
        private List<Level> orderedLevels;

        /// <summary>
        /// When null, every level counts as enabled.
        /// </summary>
        private IProjectSettings projectSettings;

        public LevelHelper(Document doc, IProjectSettings projectSettingsInstance) {
            document = doc;
            projectSettings = projectSettingsInstance;
        }

        public Level GetLevelAbove(double elevation) {
            Level level = null;

            if (levels == null) {
                levels = LevelUtils.GetLevels(document);
            }

            if (orderedEnabledLevels == null) {
                // Keeps levels whose UniqueId is in the enabled set, in ascending ProjectElevation
                // order; the result is cached, so the settings are consulted only on the first
                // lookup.
                orderedEnabledLevels = levels
                    .Where(l => projectSettings == null || projectSettings.EnabledLevelUniqueIds()
                                .Contains(l.UniqueId)).OrderBy(l => l.ProjectElevation).ToList();
            }

            // The comparison is strict, so a level exactly at the elevation is not above it: with
            // enabled levels at 0, 3 and 6 and elevation 3, the result is the level at 6.
            level = orderedEnabledLevels.FirstOrDefault(l => l.ProjectElevation > elevation);

            // No enabled level is higher, so all levels are searched; the result stays null if
            // none is higher either.
            if (level == null) {
                if (orderedLevels == null) {
                    orderedLevels = levels.OrderBy(l => l.ProjectElevation).ToList();
                }

                level = orderedLevels.FirstOrDefault(l => l.ProjectElevation > elevation);
            }

            return level;

        }

        public Level GetLevelBelow(double elevation) {
            Level level = null;

            if (levels == null) {
                levels = LevelUtils.GetLevels(document);
            }

            if (orderedEnabledLevels == null) {
                orderedEnabledLevels = levels
                    .Where(l => projectSettings == null || projectSettings.EnabledLevelUniqueIds()
                                .Contains(l.UniqueId)).OrderBy(l => l.ProjectElevation).ToList();
            }

            // LastOrDefault over the ascending list picks the closest level strictly lower: with
            // levels at 0, 3 and 6 and elevation 3, the result is the level at 0.
            level = orderedEnabledLevels.LastOrDefault(l => l.ProjectElevation < elevation);

            if (level == null) {
                if (orderedLevels == null) {
                    orderedLevels = levels.OrderBy(l => l.ProjectElevation).ToList();
                }

                level = orderedLevels.LastOrDefault(l => l.ProjectElevation < elevation);
            }

            return level;
        }
    }
}
