/*
 * Declares only enumerations, with no logic; five of the seven give zero to unknown, so a
 * default-initialized value reads as unknown.
 */
namespace PRIDALIN.TeleData
{
    public enum e_task_status
    {
        unknown = 0,
        initializing = 1,
        running = 2,
        disposing = 3,
        finished = 4,
    }

    public enum e_results
    {
        unknown = 0,
        success,
        failed,
    }

    public enum e_xml_to_excel_modes
    {
        /// <summary>
        /// Export is the zero value, so an unset mode means export.
        /// </summary>
        export=0,
        import,
        get_devices
    }

    public enum e_protocols
    {
        unknown=0,
        DNP3,
        IEC101,
        IEC103,
        IEC104,
        CSO,
        MODBUS,
        IEC61850,
        C37118,
        SPABUS,
    }

    public enum e_transmission_types
    {
        unknown = 0,
        balanced,
        unbalanced
    }

    public enum e_versions
    {
        unknown = 0,
        ver_001,
    }
    /// <summary>
    /// Byte-backed, and https is zero, so an unset field defaults to https.
    /// </summary>
    public enum e_transport_protocols : byte
    {
        https,
        http,
    }
}
