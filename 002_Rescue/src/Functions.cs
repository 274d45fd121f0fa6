using System;

namespace Rescue
{
    /// <summary>
    /// Class for holding some functions
    /// </summary>
    public static class Functions
    {
        /// <summary>
        /// Parses the user types role.
        /// </summary>
        /// <param name="role">The role.</param>
        /// <returns></returns>
        public static UserTypes ParseUserTypesRole(string role)
        {
            // Only exact, case-sensitive matches are recognised; any other text gives Undefined,
            // and a null role throws.
            if (role.Equals("Bomberman")) return UserTypes.Bomberman;
            else if (role.Equals("Fireman")) return UserTypes.Fireman;
            else if (role.Equals("Policeman")) return UserTypes.Policeman;
            else return UserTypes.Undefined;
        }
    }
}
