/*
 * Geographic lists: US states and territories, Canadian provinces, territories and islands, and a
 * country choice. Member names hold short codes and Description attributes hold full names.
 */
using System.ComponentModel;

namespace ObroLix.HELPERS.Geolocation
{
    /// <summary>
    /// The fifty states run 0 to 49 in order of full name, then 50 to 53 cover DC, Puerto Rico,
    /// Guam and the US Virgin Islands. There is no None, so default(UsState) is AL, and an unset
    /// value reads as Alabama.
    /// </summary>
    enum UsState
    {
        [Description("Alabama")]
        AL = 0,
        [Description("Alaska")]
        AK = 1,
        [Description("Arizona")]
        AZ = 2,
        [Description("Arkansas")]
        AR = 3,
        [Description("California")]
        CA = 4,
        [Description("Colorado")]
        CO = 5,
        [Description("Conneticut")]
        CT = 6,
        [Description("Delaware")]
        DE = 7,
        [Description("Florida")]
        FL = 8,
        [Description("Georgia")]
        GA = 9,
        [Description("Hawaii")]
        HI = 10,
        [Description("Idaho")]
        ID = 11,
        [Description("Illinois")]
        IL = 12,
        [Description("Indiana")]
        IN = 13,
        [Description("Iowa")]
        IA = 14,
        [Description("Kansas")]
        KS = 15,
        [Description("Kentucky")]
        KY = 16,
        [Description("Louisiana")]
        LA = 17,
        [Description("Maine")]
        ME = 18,
        [Description("Maryland")]
        MD = 19,
        [Description("Massachusetts")]
        MA = 20,
        [Description("Michigan")]
        MI = 21,
        [Description("Minnesota")]
        MN = 22,
        [Description("Mississippi")]
        MS = 23,
        [Description("Missouri")]
        MO = 24,
        [Description("Montana")]
        MT = 25,
        [Description("Nebraska")]
        NE = 26,
        [Description("Nevada")]
        NV = 27,
        [Description("New Hampshire")]
        NH = 28,
        [Description("New Jersey")]
        NJ = 29,
        [Description("New Mexico")]
        NM = 30,
        [Description("New York")]
        NY = 31,
        [Description("North Carolina")]
        NC = 32,
        [Description("North Dakota")]
        ND = 33,
        [Description("Ohio")]
        OH = 34,
        [Description("Oklahoma")]
        OK = 35,
        [Description("Oregon")]
        OR = 36,
        [Description("Pennsylvania")]
        PA = 37,
        [Description("Rhode Island")]
        RI = 38,
        [Description("South Carolina")]
        SC = 39,
        [Description("South Dakota")]
        SD = 40,
        [Description("Tennessee")]
        TN = 41,
        [Description("Texas")]
        TX = 42,
        [Description("Utah")]
        UT = 43,
        [Description("Vermont")]
        VT = 44,
        [Description("Virginia")]
        VA = 45,
        [Description("Washington")]
        WA = 46,
        [Description("West Virginia")]
        WV = 47,
        [Description("Wisconsin")]
        WI = 48,
        [Description("Wyoming")]
        WY = 49,
        /// <summary>
        /// Entries beyond the fifty states start at 50, directly after WY at 49.
        /// </summary>
        [Description("District of Columbia")]
        DC = 50,
        [Description("Puerto Rico")]
        PR = 51, // Puerto Rico
        [Description("Guam")]
        GM = 52, // Guam
        /// <summary>
        /// CanTerritory also has a member named VI (value 15), so Enum.ToString gives the same text
        /// for both and text alone cannot tell which enum it came from.
        /// </summary>
        [Description("US Virgin Islands")]
        VI = 53, // United States Virgin Islands
    }

    /// <summary>
    /// Seventeen values, 0 to 16, in order of full name, mixing provinces, territories and named
    /// islands. As with UsState there is no None, so an unset value is AB (0).
    /// </summary>
    enum CanTerritory
    {
        [Description("Alberta")]
        AB = 0,
        [Description("Baffin Island")]
        BF = 1,
        [Description("Banks Island")]
        BK = 2,
        [Description("British Columbia")]
        BC = 3,
        [Description("Ellesmere Island")]
        EI = 4,
        [Description("Maintoba")]
        MB = 5,
        [Description("New Brunswick")]
        NB = 6,
        [Description("Newfoundland & Labrador")]
        NL = 7,
        [Description("Northwest Territories")]
        NT = 8,
        [Description("Nova Scotia")]
        NS = 9,
        [Description("Nunavut")]
        NU = 10,
        [Description("Ontario")]
        ON = 11,
        [Description("Prince Edward Island")]
        PE = 12,
        [Description("Quebec")]
        QC = 13,
        [Description("Seskatchewan")]
        SK = 14,
        /// <summary>
        /// Shares the member name VI with UsState's US Virgin Islands (53); parsing the text VI
        /// back needs the target enum type to be known.
        /// </summary>
        [Description("Victoria Island")]
        VI = 15,
        [Description("Yukon")]
        YT = 16,
    }

    /// <summary>
    /// None is 0, so an unset Country differs from any real one; Canada takes 2 implicitly,
    /// following UnitedStates at 1.
    /// </summary>
    enum Country
    {
        [Description("None")]
        None = 0,
        [Description("United States")]
        UnitedStates = 1,
        [Description("Canada")]
        Canada,
    }
}
