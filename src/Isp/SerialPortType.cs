namespace Isp
{
    /// <summary>
    /// type of link / serial port
    /// </summary>
    public enum SerialPortType
    {
        /// <summary>
        /// using standard serial port
        /// </summary>
        ComPort = 0,

        /// <summary>
        /// using USB - D2XX - FTDI Chip
        /// </summary>
        FtdiD2xx = 1,

        /// <summary>
        /// using WorkzeugTaste programmer
        /// </summary>
        WtProgrammer = 2
    }
}
