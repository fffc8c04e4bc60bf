/*
 * Resolves add-in resources by name and wraps their bytes. GetResourceByName looks through the
 * BIM_Resources*.dll assemblies beside this one for a manifest resource whose name ends with the
 * requested name, then copies that resource's bytes into a new EmbeddedResource. If no assembly
 * has a match, it falls back to the static icon properties, whose names are collected by
 * reflection into _iconNames. Each icon property goes through the _icons cache, so any one name
 * produces a single shared instance. An instance keeps only its byte array; Bitmap and IntPtr are
 * decoded from it lazily and cached, while BitmapImage is rebuilt on every read.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Imaging;
using BradeLia.Logging;

namespace BradeLia.UI.Extensions
{
    /// <summary>
    /// A resource of the add-in: a file embedded in one of the resource assemblies beside it
    /// (BIM_Resources_HW, BIM_Resources_5_2, BIM_Resources), found by the end of its name, or one of
    /// the named icons. The icons are blank placeholder images (16 or 32 pixels, as the name says).
    /// </summary>
    public class EmbeddedResource
    {
        /// <summary>
        /// Keyed by icon property name, so each name has one shared instance and its Bitmap and
        /// handle are built at most once. If two threads ask for a new name at the same time,
        /// GetOrAdd may run the factory twice, but it keeps one result and returns that to both.
        /// </summary>
        private static readonly ConcurrentDictionary<string, EmbeddedResource> _icons = new ConcurrentDictionary<string, EmbeddedResource>();
        /// <summary>
        /// Null until Bitmap is first read; later reads reuse it.
        /// </summary>
        private Bitmap _bitmap;
        /// <summary>
        /// IntPtr.Zero until IntPtr is first read; IntPtr treats Zero as "not yet made".
        /// </summary>
        private IntPtr _intPtr;

        /// <summary>
        /// Copies the whole stream, so the caller may dispose it as soon as the constructor
        /// returns; GetResourceByName and icon both do this with using.
        /// </summary>
        public EmbeddedResource(string name, Stream stream)
        {
            Name = name;
            using (var memory = new MemoryStream())
            {
                // CopyTo reads from the stream's current position to its end, so the caller must
                // rewind a stream it has just written (see icon).
                stream.CopyTo(memory);
                ByteArray = memory.ToArray();
            }
        }

        /// <summary>
        /// For an assembly resource this is the full manifest name that matched; for an icon it is
        /// the property name plus ".png".
        /// </summary>
        public string Name { get; }

        public byte[] ByteArray { get; }

        /// <summary>
        /// The image is decoded from ByteArray on the first read; the MemoryStream stays open here,
        /// because a GDI+ Bitmap reads from its stream while it lives.
        /// </summary>
        public Bitmap Bitmap => _bitmap ?? (_bitmap = new Bitmap(new MemoryStream(ByteArray)));

        /// <summary>
        /// A GDI bitmap handle of the image, made once, for the ribbon.
        /// </summary>
        public IntPtr IntPtr => _intPtr != IntPtr.Zero ? _intPtr : (_intPtr = Bitmap.GetHbitmap());

        /// <summary>
        /// Not cached: every read decodes ByteArray into a new image.
        /// </summary>
        public BitmapImage BitmapImage
        {
            get
            {
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad makes EndInit read all the bytes, so the image no longer needs the stream
                // afterwards.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = new MemoryStream(ByteArray);
                image.EndInit();
                // Freezing makes the image read-only, so WPF can use it on threads other than the
                // one that built it.
                image.Freeze();
                return image;
            }
        }

        /// <summary>
        /// The resource whose name ends with the given name (the first in name order), from the
        /// resource assemblies, else the named icon of that name; null, logged, when there is none.
        /// </summary>
        public static EmbeddedResource GetResourceByName(string name)
        {
            // If loading or scanning throws, the error is logged and null is returned, as it is
            // when nothing matches, so callers must handle null.
            try
            {
                // Assemblies are checked in the order of their file paths, and the first one with
                // a match wins, even if a later assembly also holds the name.
                foreach (Assembly assembly in resourceAssemblies())
                {
                    // The match is on the name's ending, so "Help_32.png" matches a
                    // namespace-qualified "X.Help_32.png" but also "X.MyHelp_32.png"; sorting
                    // makes the choice among several matches the same on every run.
                    string match = assembly.GetManifestResourceNames().OrderBy(p => p).FirstOrDefault(p => p.EndsWith(name));
                    if (match == null)
                        continue;
                    // Returning inside the using still disposes the stream, after the constructor
                    // has copied it.
                    using (Stream stream = assembly.GetManifestResourceStream(match))
                        return new EmbeddedResource(match, stream);
                }
                // An icon matches either by its bare name or by its name plus ".png"; "Update_32"
                // and "Update_32.png" both resolve to the Update_32 icon.
                string icon = _iconNames.FirstOrDefault(n => n + ".png" == name || n == name);
                if (icon != null)
                    return EmbeddedResource.icon(icon);
                // Reached only when no resource assembly and no icon name matched.
                Log.Instance.Error("Failed to locate resource: " + name);
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
            }
            return null;
        }

        /// <summary>
        /// The resource assemblies (BIM_Resources*.dll) beside this one, loaded once each.
        /// </summary>
        private static IEnumerable<Assembly> resourceAssemblies()
        {
            // CodeBase, not Location: a shadow copy of this assembly has no resource assemblies beside it.
            string folder = Path.GetDirectoryName(new Uri(typeof(EmbeddedResource).Assembly.CodeBase).LocalPath);
            // Paths are sorted so the order of assemblies, and with it which one wins for a name,
            // does not depend on how the directory lists its files.
            foreach (string path in Directory.GetFiles(folder, "BIM_Resources*.dll").OrderBy(p => p))
            {
                // The simple assembly name is compared with assemblies already loaded in the
                // domain.
                string name = Path.GetFileNameWithoutExtension(path);
                // Reusing an assembly that is already loaded avoids a second copy from LoadFrom.
                // Because the method yields lazily, a later file is loaded only if
                // GetResourceByName has found no match in the earlier ones.
                yield return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name) ?? Assembly.LoadFrom(path);
            }
        }

        /// <summary>
        /// Creates an icon, or returns the one already cached under this name.
        /// </summary>
        private static EmbeddedResource icon(string name)
        {
            return _icons.GetOrAdd(name, n =>
            {
                // The size comes from "_16" appearing anywhere in the name: "Help_16_Dark" gives
                // 16, while "BIMPRO_Logo" and "Help_32" give 32.
                int size = n.Contains("_16") ? 16 : 32;
                using (var blank = new Bitmap(size, size))
                using (var png = new MemoryStream())
                {
                    // After saving, the stream's position is at its end, so it is reset; without
                    // that the constructor would copy nothing and ByteArray would be empty.
                    blank.Save(png, ImageFormat.Png);
                    png.Position = 0;
                    return new EmbeddedResource(n + ".png", png);
                }
            });
        }

        /// <summary>
        /// Collects every public static property of type EmbeddedResource, meaning the icon list
        /// below, without invoking any of them; a property added there is picked up by the name
        /// fallback in GetResourceByName automatically.
        /// </summary>
        private static readonly string[] _iconNames = typeof(EmbeddedResource).GetProperties(BindingFlags.Public | BindingFlags.Static)
            .Where(p => p.PropertyType == typeof(EmbeddedResource)).Select(p => p.Name).ToArray();

        /// <summary>
        /// Each icon property calls icon on every read, which returns the cached instance after the
        /// first read.
        /// </summary>
        public static EmbeddedResource BIMPRO_Logo => icon(nameof(BIMPRO_Logo));
        public static EmbeddedResource BIMPRO_Logo_16 => icon(nameof(BIMPRO_Logo_16));
        public static EmbeddedResource BIMPRO_Logo_32 => icon(nameof(BIMPRO_Logo_32));
        public static EmbeddedResource BraceByRule_32 => icon(nameof(BraceByRule_32));
        public static EmbeddedResource BraterioHangerWorks => icon(nameof(BraterioHangerWorks));
        public static EmbeddedResource Braterio_32 => icon(nameof(Braterio_32));
        public static EmbeddedResource BreakSpool_32 => icon(nameof(BreakSpool_32));
        public static EmbeddedResource BreakSpool_32_Dark => icon(nameof(BreakSpool_32_Dark));
        public static EmbeddedResource Calcs_32 => icon(nameof(Calcs_32));
        public static EmbeddedResource ClearHeatMap_32 => icon(nameof(ClearHeatMap_32));
        public static EmbeddedResource ContactBradeLia_16 => icon(nameof(ContactBradeLia_16));
        public static EmbeddedResource ContactBradeLia_16_Dark => icon(nameof(ContactBradeLia_16_Dark));
        public static EmbeddedResource ContactBradeLia_32 => icon(nameof(ContactBradeLia_32));
        public static EmbeddedResource ContactBradeLia_32_Dark => icon(nameof(ContactBradeLia_32_Dark));
        public static EmbeddedResource ConvertPoints_16 => icon(nameof(ConvertPoints_16));
        public static EmbeddedResource ConvertPoints_16_Dark => icon(nameof(ConvertPoints_16_Dark));
        public static EmbeddedResource ConvertPoints_32 => icon(nameof(ConvertPoints_32));
        public static EmbeddedResource ConvertPoints_32_Dark => icon(nameof(ConvertPoints_32_Dark));
        public static EmbeddedResource CreateSpool_32 => icon(nameof(CreateSpool_32));
        public static EmbeddedResource CreateSpool_32_Dark => icon(nameof(CreateSpool_32_Dark));
        public static EmbeddedResource DeckThicknessDeckOffset => icon(nameof(DeckThicknessDeckOffset));
        public static EmbeddedResource FeedbackLike_16 => icon(nameof(FeedbackLike_16));
        public static EmbeddedResource FeedbackLike_16_Dark => icon(nameof(FeedbackLike_16_Dark));
        public static EmbeddedResource FeedbackLike_32 => icon(nameof(FeedbackLike_32));
        public static EmbeddedResource FeedbackLike_32_Dark => icon(nameof(FeedbackLike_32_Dark));
        public static EmbeddedResource HangerPlacement => icon(nameof(HangerPlacement));
        public static EmbeddedResource HangerPlacement_CutSettings => icon(nameof(HangerPlacement_CutSettings));
        public static EmbeddedResource HangerPlacement_RackSettings => icon(nameof(HangerPlacement_RackSettings));
        public static EmbeddedResource HangerReporting_16 => icon(nameof(HangerReporting_16));
        public static EmbeddedResource HangerReporting_16_Dark => icon(nameof(HangerReporting_16_Dark));
        public static EmbeddedResource HangerReporting_32 => icon(nameof(HangerReporting_32));
        public static EmbeddedResource HangerReporting_32_Dark => icon(nameof(HangerReporting_32_Dark));
        public static EmbeddedResource Hanger_Clashes_icon => icon(nameof(Hanger_Clashes_icon));
        public static EmbeddedResource HeatMap_32 => icon(nameof(HeatMap_32));
        public static EmbeddedResource Help_16 => icon(nameof(Help_16));
        public static EmbeddedResource Help_16_Dark => icon(nameof(Help_16_Dark));
        public static EmbeddedResource Help_32 => icon(nameof(Help_32));
        public static EmbeddedResource Help_32_Dark => icon(nameof(Help_32_Dark));
        public static EmbeddedResource ItemNumber_32 => icon(nameof(ItemNumber_32));
        public static EmbeddedResource ItemNumber_32_Dark => icon(nameof(ItemNumber_32_Dark));
        public static EmbeddedResource Labels_32 => icon(nameof(Labels_32));
        public static EmbeddedResource LateralRigidBrace_32 => icon(nameof(LateralRigidBrace_32));
        public static EmbeddedResource LiveChatBradeLia_16 => icon(nameof(LiveChatBradeLia_16));
        public static EmbeddedResource LiveChatBradeLia_16_Dark => icon(nameof(LiveChatBradeLia_16_Dark));
        public static EmbeddedResource LiveChatBradeLia_32 => icon(nameof(LiveChatBradeLia_32));
        public static EmbeddedResource LiveChatBradeLia_32_Dark => icon(nameof(LiveChatBradeLia_32_Dark));
        public static EmbeddedResource Logout_16 => icon(nameof(Logout_16));
        public static EmbeddedResource Logout_16_Dark => icon(nameof(Logout_16_Dark));
        public static EmbeddedResource Logout_32 => icon(nameof(Logout_32));
        public static EmbeddedResource Logout_32_Dark => icon(nameof(Logout_32_Dark));
        public static EmbeddedResource LongitudinalBrace_32 => icon(nameof(LongitudinalBrace_32));
        public static EmbeddedResource MergeTiers_32 => icon(nameof(MergeTiers_32));
        public static EmbeddedResource Merge_32 => icon(nameof(Merge_32));
        public static EmbeddedResource Modify_32 => icon(nameof(Modify_32));
        public static EmbeddedResource PeContacts_32 => icon(nameof(PeContacts_32));
        public static EmbeddedResource PointPlacement_16 => icon(nameof(PointPlacement_16));
        public static EmbeddedResource PointPlacement_16_Dark => icon(nameof(PointPlacement_16_Dark));
        public static EmbeddedResource PointPlacement_32 => icon(nameof(PointPlacement_32));
        public static EmbeddedResource PointPlacement_32_Dark => icon(nameof(PointPlacement_32_Dark));
        public static EmbeddedResource PointReporting_16 => icon(nameof(PointReporting_16));
        public static EmbeddedResource PointReporting_16_Dark => icon(nameof(PointReporting_16_Dark));
        public static EmbeddedResource PointReporting_32 => icon(nameof(PointReporting_32));
        public static EmbeddedResource PointReporting_32_Dark => icon(nameof(PointReporting_32_Dark));
        public static EmbeddedResource Points_32 => icon(nameof(Points_32));
        public static EmbeddedResource RackHangerPlacement_16 => icon(nameof(RackHangerPlacement_16));
        public static EmbeddedResource RackHangerPlacement_16_Dark => icon(nameof(RackHangerPlacement_16_Dark));
        public static EmbeddedResource RackHangerPlacement_32 => icon(nameof(RackHangerPlacement_32));
        public static EmbeddedResource RackHangerPlacement_32_Dark => icon(nameof(RackHangerPlacement_32_Dark));
        public static EmbeddedResource ReEngineerHangers_32 => icon(nameof(ReEngineerHangers_32));
        public static EmbeddedResource RunOfHangers_32 => icon(nameof(RunOfHangers_32));
        public static EmbeddedResource Schedules_32 => icon(nameof(Schedules_32));
        public static EmbeddedResource SelectAll_16_Dark => icon(nameof(SelectAll_16_Dark));
        public static EmbeddedResource SelectAll_32 => icon(nameof(SelectAll_32));
        public static EmbeddedResource SelectAll_32_Dark => icon(nameof(SelectAll_32_Dark));
        public static EmbeddedResource Select_32 => icon(nameof(Select_32));
        public static EmbeddedResource Settings_32 => icon(nameof(Settings_32));
        public static EmbeddedResource Sheets_32 => icon(nameof(Sheets_32));
        public static EmbeddedResource SingleHanger_32 => icon(nameof(SingleHanger_32));
        public static EmbeddedResource SplitTier_32 => icon(nameof(SplitTier_32));
        public static EmbeddedResource SpoolManager_32 => icon(nameof(SpoolManager_32));
        public static EmbeddedResource SpoolManager_32_Dark => icon(nameof(SpoolManager_32_Dark));
        public static EmbeddedResource ToggleBrace_32 => icon(nameof(ToggleBrace_32));
        public static EmbeddedResource ToggleStrut_32 => icon(nameof(ToggleStrut_32));
        /// <summary>
        /// Both GetIconLight and GetIconDark in BradeLiaUpdateUtils return this icon's handle,
        /// whatever large and productVersions are.
        /// </summary>
        public static EmbeddedResource Update_32 => icon(nameof(Update_32));
        public static EmbeddedResource ValidateMAJ_32 => icon(nameof(ValidateMAJ_32));
        public static EmbeddedResource Warning => icon(nameof(Warning));
        public static EmbeddedResource Weight_32 => icon(nameof(Weight_32));
        /// <summary>
        /// Reflection picks up this lower-case name like any other; since it has no "_16", it is 32
        /// pixels.
        /// </summary>
        public static EmbeddedResource braterio_eng_alralor_logo_small => icon(nameof(braterio_eng_alralor_logo_small));
    }
}
