/*
 * Byte-backed reset choice: 0 none, 1 CPU only, 2 GPU only, 3 both.
 */
namespace galneTra
{
    public enum eResetRequest : byte
    {
        NONE,
        ONLY_CPU,
        ONLY_GPU,
        CPU_AND_GPU
    }
}
