using System;
using System.Windows;

namespace Rescue.Network
{
    /// <summary>
    /// This class serves as a typedef
    /// all shared variables are defined here
    /// </summary>
    public class SharedCode
    {
        /// <summary>
        /// default port for data connections
        /// </summary>
        public const int DataPort = 9798;

        /// <summary>
        /// default port for voice communication
        /// </summary>
        public const int VoicePort = 9898;

        public SharedCode()
        {
        }

        /// <summary> 
        /// Application GUID
        /// </summary>
        public static readonly Guid ApplicationGuid = new Guid(0x00f0306f, 0x6a6, 0x5df, 0xb2, 0x65, 0x20, 0x0d, 0x79, 0xe6, 0x6d, 0x3b);

        public static readonly Guid Voice_ApplicationGuid = new Guid(0x00f0306e, 0x6a5, 0x5e0, 0xb0, 0x6b, 0x23, 0x0f, 0x7e, 0xe9, 0x66, 0x36);
    }
}
