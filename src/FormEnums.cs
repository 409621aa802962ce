/*
 * Identifiers for the application's forms, and the codes a form returns to ask for quitting, a
 * restart or a switch to another form; FormBoot returns FORCE_RESTART.
 */
namespace galneTra
{
    public enum eFormID
    {
        none = 0,
        user = 1,
        prog = 2,
        boot = 3,
        pinCode = 4,
        start = 5,
        main = 6,
        descaling = 7,
    }

    public enum eFormRetCode
    {
        NONE = 0,
        FORCE_QUIT = 1,
        FORCE_SHOW_FORM_BOOT = 2,
        FORCE_SHOW_FORM_PROG = 3,
        FORCE_RESTART = 4,
        FORCE_SHOW_DESCALING = 5,
        FORCE_SHOW_DESCALING_FROM_PROG = 6,
        FORCE_SHOW_DATA_AUDIT = 7,
        FORCE_SHOW_FORM_LIV3 = 8,
        FORCE_SHOW_FORM_MENU = 9,
    }
}
