namespace WindowsAuthorizationService
{
    /// <summary>User Type feature</summary>
    public enum UserType
    {
        /// <summary>Terminated account (deleted user from Windows)</summary>
        Terminated = -1,
        /// <summary>Disabled account (disabled user from Windows)</summary>
        Disabled = 0,
        /// <summary>Active account</summary>
        Active = 1,
        /// <summary>Admin account</summary>
        Admin = 2,
        /// <summary>SuperAdmin account</summary>
        SuperAdmin = 3
    }
}
