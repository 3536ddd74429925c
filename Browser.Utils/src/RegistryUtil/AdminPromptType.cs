namespace Browser.Utils.RegistryUtil
{
    /// <summary>
    /// 管理员提升提示方式，REG_DWORD
    /// </summary>
    public enum AdminPromptType : uint
    {
        /// <summary>
        /// Elevates without prompting.
        ///
        /// This value is only allowed for members of the local administrators group.
        ///
        /// Logging and image auditing still occur; the behavior is just suppressed if all
        /// other conditions for auto‑denial are met.
        /// </summary>
        AllowAll = 0x00000000,

        /// <summary>
        /// Prompts the user for credentials on the secure desktop.
        ///
        /// If the user is not a member of the local administrators group, the user
        /// is prompted for an administrator's user name and password.
        /// If the user enters valid credentials of a member of the local administrators group, the process elevates to high integrity.
        ///
        /// Users who are not a member of the local administrators group will always be prompted for credentials.
        ///
        /// Members of the local administrators group that are being audited select Permit.
        /// Members of the local administrators group that are not being audited select No on the user account control (UAC) elevation dialog.
        /// </summary>
        DimmedPromptWithPasswordConfirmation = 0x00000001,

        /// <summary>
        /// The underlying values follow the registry DWORD. Only 0 to 5 are defined, so any other
        /// number read from the registry has no named member.
        /// </summary>
        DimmedPrompt = 0x00000002,
        /// <summary>
        /// With this value, credentials are asked for on the normal desktop rather than the dimmed
        /// secure desktop.
        /// </summary>
        PromptWithPasswordConfirmation = 0x00000003,
        /// <summary>
        /// With this value, Permit or Deny is asked for on the normal desktop.
        /// </summary>
        Prompt = 0x00000004,

        /// <summary>
        /// Prompts the user to select Permit or Deny on the secure desktop.
        ///
        /// Non‑Windows binaries that are running at a high integrity level are denied.
        /// </summary>
        DimmedPromptForNonWindowsBinaries = 0x00000005,
    }
}
