using System.Management;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace galneTra
{
    public enum eLangCode
    {
        //The order of the below list should NEVER be changed, because this is the order of the languages TX selector in the TX tab.
        English,
        German,
        Italian,
        French,
        Spanish,
        Czech,
        Slovenian,
        Hungarian,
        Romanian,
        Polish,
        Russian,
        Slovak,
        Serbian,
        Dutch,
        Croatian
    }

    public static class CompilerAutoGenerateSolutionInfo
    {
        /// <summary>
        /// A const is copied into referencing assemblies at compile time, so they need a rebuild to
        /// see a change.
        /// </summary>
        public const string SolutionConfigurationName = "FS_More_Touch";
    }
}
