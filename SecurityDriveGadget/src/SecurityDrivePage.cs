/*
 * Enumerates the gadget's pages, with zero for an unknown page.
 */
namespace SecurityDrive
{
    enum SecurityDrivePage
    {
        PAGE_UNKNOWN = 0,
        PAGE_INTRODUCTION = 1,
        PAGE_CREATE = 2,
        PAGE_REMOVE = 3
    }
}
