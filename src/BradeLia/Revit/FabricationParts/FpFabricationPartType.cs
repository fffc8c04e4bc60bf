/*
 * Lists fabrication part kinds. Invalid is -1 and Pipe is 1, and each later member takes the next
 * integer, so Elbow is 2 and Valve_Pressure_Reducing is 38.
 */
namespace BradeLia.Revit.FabricationParts
{
    /// <summary>
    /// Values that represent FpFabricationPartTypes
    /// </summary>
    internal enum FpFabricationPartType
    {
        /// <summary>
        /// No member has value 0, so a default-initialized value matches no named kind.
        /// </summary>
        Invalid = -1,
        Pipe = 1,
        Elbow,
        Elbow_45,
        Elbow_90,
        Tee,
        Tee_Reducing,
        Flange,
        Coupling,
        Thread_O_Let,
        Weld_O_Let,
        Saddle,
        Strainer,
        FDC,
        Cross,
        Pump,
        Gauge,
        Hose,
        Hydrant,
        Meter,
        Valve,
        Valve_Ball,
        Valve_Butterfly,
        Valve_Check,
        Valve_Choke,
        Valve_Clapper,
        Valve_Diaphragm,
        Valve_Disc,
        Valve_Gate,
        Valve_Globe,
        Valve_Knife,
        Valve_Needle,
        Valve_Plug,
        Valve_Pinch,
        Valve_Piston,
        Valve_Poppet,
        Valve_Spool,
        Valve_Thermal_Expansion,
        /// <summary>
        /// Last member, with value 38.
        /// </summary>
        Valve_Pressure_Reducing
    }
}
