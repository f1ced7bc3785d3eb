namespace Lanrora.BaseClassLibrary {
    public enum ProtectionMode {
        /// <summary>
        /// Value zero, so an unassigned field of this type defaults here.
        /// </summary>
        ProtectMemory,
        ProtectData
    }
}
