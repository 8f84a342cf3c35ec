/*
 * Names the pages that SecurityGuardViewModel.SwitchPage chooses among for its current view.
 */
namespace SecurityGuard
{
	enum SecurityGuardPage
	{
        PAGE_INTRODUCTION,
        PAGE_SET_PASSWORD,
        PAGE_RESET_PASSWORD,
        PAGE_VERIFY_PASSWORD,
        PAGE_FEATURES,
        PAGE_VERIFY_RESET_PASSWORD
	}
}
