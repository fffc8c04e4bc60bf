using System;

namespace BradeLia.XMLSettings
{
    /// <summary> The version written into a settings file (the version of the program that saved it). </summary>
    public class BRADELIA_Version : IComparable<BRADELIA_Version>
    {
        public int Major { get; set; }
        public int Minor { get; set; }
        public int Build { get; set; }
        public int Revision { get; set; }

        public BRADELIA_Version() { }

        public BRADELIA_Version(Version version)
        {
            Major = version.Major;
            Minor = version.Minor;
            Build = Math.Max(0, version.Build);
            Revision = Math.Max(0, version.Revision);
        }

        public int CompareTo(BRADELIA_Version other)
        {
            if (other == null) return 1;
            int c = Major.CompareTo(other.Major);
            if (c == 0) c = Minor.CompareTo(other.Minor);
            if (c == 0) c = Build.CompareTo(other.Build);
            return c != 0 ? c : Revision.CompareTo(other.Revision);
        }

        public override string ToString() => $"{Major}.{Minor}.{Build}.{Revision}";
    }
}
