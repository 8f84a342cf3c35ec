/*
 * Three restriction categories with explicit integer values 0 to 2.
 */
namespace SystemRestriction
{
    public enum SystemRestrictionListEntryType
    {
        RegistryEditor = 0,
        LockScreen = 1,
        SystemTime = 2,
    };
}
