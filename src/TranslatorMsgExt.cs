/*
 * Extended message identifiers 1 to 5; FormBoot casts the machine's index into them.
 */
namespace galneTra {

    public enum eMsgExt {
        m01 = 1,
        m02,
        m03,
        m04,
        m05,
    }
}
